/*
 * Joins a task's total and effort word counts into one ratio string for display, and gives an
 * empty string when no task is bound.
 */
using System;
using Android.Content.Res;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using BRIRENEX.Mobile.Core.Models;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    /// <summary>
    /// Total over effort words, e.g. 30 and 85 give "30/85".
    /// </summary>
    public class TotalWordsValueConverter : MvxValueConverter<Core.Models.Task, string>
    {
        protected override string Convert(Core.Models.Task value, Type targetType, object parameter, CultureInfo culture)
        {
            //30/85
            String formatedString = string.Empty;

            var task = value;
            if (task != null)
            {
                // System.Convert must be written out because this class's own Convert method hides
                // the name; counts of 0 and 12 give "0/12".
                formatedString = System.Convert.ToString(task.TotalWords) + "/" + System.Convert.ToString(task.EffortWords);
            }

            return formatedString;
        }
    }
}
