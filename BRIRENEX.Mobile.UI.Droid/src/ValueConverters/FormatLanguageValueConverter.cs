/*
 * Builds a task's language-pair label. With no parameter it is "(source -> target) name"; with any
 * parameter it is "source ► target" alone.
 */
using System;
using Android.Content.Res;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using BRIRENEX.Mobile.Core.Models;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class FormatLanguageValueConverter : MvxValueConverter<Core.Models.Task,string>
    {
        #region MvxValueConverter implementation
        protected override string Convert(Core.Models.Task value, Type targetType, object parameter, CultureInfo culture)
        {
            string arrow= "►";
            String formatedString = string.Empty;
            if (value != null)
            {
                if (!string.IsNullOrEmpty(value.SourceLanguage))
                {
                    if (parameter == null)
                    {
                        formatedString = "(" + value.SourceLanguage + " -> " + value.TargetLanguage + ") " + value.Name;
                    }
                    else
                    {
                        String format = "{0} {1} {2}";
                        // Only whether the parameter is null matters; its value is never read.
                        formatedString = String.Format(format, value.SourceLanguage, arrow , value.TargetLanguage);
                    }
                }
                else if (parameter == null)
                {
                    formatedString = value.Name;
                }
            }
            return formatedString;
        }
        #endregion
    }
}
