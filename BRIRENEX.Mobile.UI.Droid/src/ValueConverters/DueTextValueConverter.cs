/*
 * Labels a due date by its calendar day compared with today: an earlier day gives an empty string,
 * today gives the today resource string, and any later day gives the tomorrow resource string.
 */
using System;
using Android.Graphics;
using MvvmCross.Converters;
using System.Globalization;
using Android.App;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DueTextValueConverter : MvxValueConverter
    {
        #region IValueConverter implementation

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dueDate = (DateTime)value;

            // DateTime.MinValue and MaxValue count as no date and give an empty string; the Date
            // comparisons below ignore the time of day.
            if (dueDate > DateTime.MinValue && dueDate < DateTime.MaxValue)
            {
                if (DateTime.Today.Date > dueDate.Date)
                {
                    return "";
                }
                else if (DateTime.Today.Date < dueDate.Date)
                {
					return string.Format(Application.Context.GetString(Resource.String.tomorrow));
                }
                else
                {
					return string.Format(Application.Context.GetString(Resource.String.today));
                }
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns a single space, whatever the input.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return " ";
        }
        #endregion
    }
}
