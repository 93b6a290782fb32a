/*
 * Formats an end date as " to " followed by the day, the abbreviated month from the current
 * culture and the four-digit year; DateTime.MinValue gives an empty string.
 */
using System;
using Android.Content.Res;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using System.Globalization;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class EndDateFormatValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime endDate = (DateTime)value;

            if (endDate == DateTime.MinValue)
            {
                return string.Empty;
            }
            else
            {
                return " to " + endDate.Day.ToString() + " " + endDate.ToString("MMM") + " " + endDate.Year.ToString();
            }
        }
    }
}
