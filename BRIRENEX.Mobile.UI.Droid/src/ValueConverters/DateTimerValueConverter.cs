/*
 * Shows a task's remaining whole days as two digits, e.g. 3 days 5 hours gives "03". A negative
 * remaining time gives "Overdue", and exactly zero gives an empty string.
 */
using System;
using Android.Content.Res;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using BRIRENEX.Mobile.Core.Models;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DateTimerValueConverter : MvxValueConverter<Core.Models.Task,string>
    {
        protected override string Convert(Core.Models.Task value, Type targetType, object parameter, CultureInfo culture)
        {
            var ts = value.TaskRemainingTime;
            if (ts != TimeSpan.Zero)
            {
                if (ts.TotalSeconds > 0)
                {
                    return ts.Days.ToString("D2");  //Returns two digits for day.
                }
                else
                {
                    return "Overdue";
                }
            }
            else
            {
                return "";
            }
        }
    } 
}
