/*
 * Colors a due date by the number of whole days from the start of today until it.
 */
using System;
using System.Globalization;
using Android.Graphics;
using MvvmCross.Converters;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DateLeftColorValueConverter : MvxValueConverter
    {
        #region MvxValueConverter implementation

        public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime dueDate = (DateTime)value;
            var time = dueDate - DateTime.Today;
			var totalDays = time.TotalDays;
			// Partial days round away from zero, so a due time later today counts as 1 and any
			// time before today is negative. Negative gives red, 0 or 1 gives amber, and 2 or more
			// gives green.
			var days = totalDays > 0 ? (int)Math.Ceiling(totalDays) : (int)Math.Floor(totalDays);
            Color color = Android.Graphics.Color.ParseColor("#65DA65");

            if (days < 0)
            {
                color = Android.Graphics.Color.ParseColor("#D00E0D");
            }
            else if (days >= 0 && days <= 1)
            {
                color = Android.Graphics.Color.ParseColor("#FFBE00");
            }
            return color;
        }

        #endregion

    }
}
