/*
 * Returns the days until the due date as an integer, rounding partial days up: 1.2 days gives 2,
 * and -0.5 gives 0.
 */
using System;
using MvvmCross.Converters;
using System.Globalization;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DateLeftValueConverter : MvxValueConverter
    {
        public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dueDate = (DateTime)value;
            var time   = (dueDate.ToUniversalTime() - DateTime.Now.ToUniversalTime());
            return (int)Math.Ceiling(time.TotalDays);
        }
    }
}
