/*
 * Builds a task heading from a localized word-count label and the job name, joined by "  >  ".
 * Emergency tasks use the total-words string and tasks of any other status use the effort-words
 * string. A null task gives an empty string.
 */
using System;
using Android.Content.Res;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using BRIRENEX.Mobile.Core.Models;
using Android.App;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class TitleTagWordValueConverter : MvxValueConverter<Core.Models.Task, string>
    {
        protected override string Convert(Core.Models.Task value, Type targetType, object parameter, CultureInfo culture)
        {
            String formatedString = string.Empty;
            if (value != null)
            {
                if (value.StatusId == (int)Status.Emergency)
                {
					formatedString = string.Format(Application.Context.GetString(Resource.String.totalwords)) + "  >  " + value.JobName;
                }
                else {
					formatedString = string.Format(Application.Context.GetString(Resource.String.effortwords)) + "  >  " + value.JobName;
                }
            }
            return formatedString;
        }
    }
}
