/*
 * Shows the hour and minute parts of a task's remaining time, e.g. 2 days 5 hours 3 minutes gives
 * "05:03". Whole days are dropped, and a zero or overdue time gives an empty string.
 */
using System;
using Android.Content.Res;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using BRIRENEX.Mobile.Core.Models;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DayTimerValueConverter : MvxValueConverter<Core.Models.Task,string>
    {
        protected override string Convert(Core.Models.Task value, Type targetType, object parameter, CultureInfo culture)
        {
            var ts = value.TaskRemainingTime;
            if (ts != TimeSpan.Zero)
            {
                if (ts.TotalSeconds > 0)
                {
                    return ts.Hours.ToString("D2") + ":" + ts.Minutes.ToString("D2"); //Returns two digits for hour and minute.Like 05:03
                }
                else
                {
                    return "";
                }
            }
            else
            {
				return "";
            }
        }
    }
}
