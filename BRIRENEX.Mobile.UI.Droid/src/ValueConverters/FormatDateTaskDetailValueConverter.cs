using System;
using Android.Graphics;
using MvvmCross.Converters;
using System.Globalization;
using BRIRENEX.Mobile.Helpers;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    /// <summary>
    /// Date and 12-hour time as MM/dd/yyyy hh:mm:ss tt, with separators and designator taken from
    /// the current culture.
    /// </summary>
    public class FormatDateTaskDetailValueConverter : MvxValueConverter<DateTime,string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            return String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", value);
        }
    }
}
