/*
 * Puts an integer count above the localised words resource string, so 12 becomes "12" with the
 * word text on the next line.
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
    /// <summary>
    /// Two lines: the count, then the localised words string below it.
    /// </summary>
    public class WordsValueConverter : MvxValueConverter<int, string>
    {
        protected override string Convert(int value, Type targetType, object parameter, CultureInfo culture)
        {
            String format = "{0}\n{1}";

            var words = string.Format(Application.Context.GetString(Resource.String.words));

            // The count is formatted with the current thread culture, not the culture argument
            // passed in.
            return String.Format(format, value, words);
        }
    }
}
