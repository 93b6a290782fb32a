/*
 * Formats a task's planned dates as text, chosen by the binding parameter; a null task gives an
 * empty string.
 */
using System;
using Android.Content.Res;
using System.Globalization;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using BRIRENEX.Mobile.Core.Models;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DateFormatValueConverter : MvxValueConverter<Core.Models.Task,string>
    {
        #region MvxValueConverter implementation
        protected override string Convert(Core.Models.Task value, Type targetType, object parameter, CultureInfo culture)
        {
            String formatedString = string.Empty;
            if (value != null)
            {
                // With no parameter the result is the end date as day, abbreviated month and
                // two-digit year. "s" gives the full start date and time, "e" the full end date
                // and time, and any other parameter an empty string.
                if (parameter == null)
                {
                    formatedString = String.Format("{0:d MMM yy}", value.PlannedEndDate);
                }
                else if (parameter.Equals("s"))
                {
                    formatedString = String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", value.PlannedStartDate);
                }
                else if (parameter.Equals("e"))
                {
                    formatedString = String.Format("{0:MM/dd/yyyy hh:mm:ss tt}", value.PlannedEndDate);
                }
            }
            return formatedString;
        }
        #endregion
    }
}
