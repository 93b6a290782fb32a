using System;
using Android.Content.Res;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using System.Globalization;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    /// <summary>
    /// Formats as "5 Mar 2021": unpadded day, month name in the current culture.
    /// </summary>
    public class StartDateFormatValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime startDate = (DateTime)value;
            return startDate.Day.ToString() + " " + startDate.ToString("MMM") + " " + startDate.Year.ToString();
        }
    }
}
