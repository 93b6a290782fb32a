/*
 * Chooses a calendar drawable for a remaining time span: calday for at least one whole day left,
 * caltoday for less than a day but still positive, calminus for negative, and calnotime for
 * exactly zero.
 */
using System;
using Android.Content.Res;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using System.Globalization;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DayTimerImageValueConverter : MvxValueConverter<TimeSpan>
    {
        protected override object Convert(TimeSpan value, Type targetType, object parameter, CultureInfo culture)
        {
            var imageName = string.Empty;
            var ts = value;
            imageName = "@drawable/calnotime";
            if (ts != TimeSpan.Zero)
            {
                imageName = "@drawable/calnotime";
                if (ts.TotalSeconds > 0)
                {
                    // Days counts whole days only, so 23 hours 59 minutes still selects caltoday.
                    if (ts.Days > 0)
                    {
                        imageName = "@drawable/calday";
                    }
                    else
                    {
                        imageName = "@drawable/caltoday";
                    }
                }
                else
                {
                    imageName = "@drawable/calminus";
                }
            }
            return imageName;
        }
    }
}
