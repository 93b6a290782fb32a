/*
 * Maps a remaining TimeSpan to a text colour by testing zero first, then the sign, then whole
 * days, with each later test only narrowing the one before.
 */
using System;
using Android.Graphics;
using MvvmCross.Converters;
using System.Globalization;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    /// <summary>
    /// Text colour for remaining time: gray for zero, #333333 for a day or more, #FF6600 under a
    /// day, #8E170D when negative.
    /// </summary>
    public class DayTimeToColorValueConverter : MvxValueConverter<TimeSpan, Color>
    {
        protected override Color Convert(TimeSpan value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = Color.Gray;
            var ts = value;
            // A span of exactly zero skips every test below and keeps the gray set above.
            if (ts != TimeSpan.Zero)
            {

                color = Color.ParseColor("#2A874B");
                if (ts.TotalSeconds > 0)
                {
                    // Days counts whole days only, so 1 day 2 hours gives #333333 while 23 h 59
                    // min has 0 days and gives #FF6600.
                    if (ts.Days > 0)
                    {
                        color = Color.ParseColor("#333333");
                    }
                    else
                    {
                        color = Color.ParseColor("#FF6600");
                    }
                }
                else
                {
                    color = Color.ParseColor("#8E170D");
                }
            }
            return color;
        }
    }
}
