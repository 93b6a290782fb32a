/*
 * Picks a drawable path for a remaining time span. At least one whole day gives hourday, under a
 * day but still positive gives hourtoday, and zero or negative gives an empty string.
 */
using System;
using Android.Content.Res;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using System.Globalization;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DateTimerImageValueConverter : MvxValueConverter<TimeSpan>
    {
        protected override object Convert(TimeSpan value, Type targetType, object parameter, CultureInfo culture)
        {
            var imageName = string.Empty;
            var ts = value;
            imageName ="";
            if (ts.Days > 0)
            {
                imageName = "@drawable/hourday";
            }
            else
            if (ts.TotalSeconds > 0)
            {
                imageName = "@drawable/hourtoday";
            }
            else
            {
                imageName = "";
            }

            return imageName;
        }
    }
}
