/*
 * Formats a DateTime for a detail view as three lines joined by newlines: the tomorrow resource
 * string, a date label chosen by how near the value is to today, and the time as hh:mm tt.
 */
using System;
using MvvmCross.Converters;
using System.Globalization;
using Android.App;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
    public class DateFormatDetailValueConverter : MvxValueConverter
    {
        #region MvxValueConverter implementation
        public override object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            string format = "{0}\n{1}\n{2}";
            // Week numbers and month and day names come from en-US, whatever the device language
            // is.
            CultureInfo cui = CultureInfo.CreateSpecificCulture("en-US");
            DateTime calendardate = DateTime.Today;
            DateTimeFormatInfo dfi = cui.DateTimeFormat;
            Calendar cal = dfi.Calendar;

            // Only a value exactly equal to midnight today matches here; its middle line is then
            // the time, "12:00 AM".
            if ((DateTime)value == calendardate) {
				return String.Format(format, string.Format(Application.Context.GetString(Resource.String.tomorrow)), ((DateTime)value).ToString("hh:mm tt", cui) , String.Format("{0:hh:mm tt}", value));
			}
            else if (((DateTime)value).Year == calendardate.Year && (cal.GetWeekOfYear (((DateTime)value), dfi.CalendarWeekRule, dfi.FirstDayOfWeek) == cal.GetWeekOfYear (calendardate, dfi.CalendarWeekRule, dfi.FirstDayOfWeek) || 
			         ((DateTime)value).Month == calendardate.Month)) {
				// Same week of year or same month as today, in this year: short weekday and
				// day, e.g. "Tue 05".
				return String.Format(format, string.Format(Application.Context.GetString(Resource.String.tomorrow)), ((DateTime)value).ToString("ddd", cui) + " " + ((DateTime)value).ToString("dd", cui) , String.Format("{0:hh:mm tt}", value));
			}
			else if (((DateTime)value).Year == calendardate.Year) {
				// This branch covers dates in this year outside the current week and month, e.g.
				// "05 Mar". Dates in any other year use the year-first form below.
				return String.Format(format, string.Format(Application.Context.GetString(Resource.String.tomorrow)), ((DateTime)value).ToString("dd", cui) + " " +((DateTime)value).ToString("MMM", cui), String.Format("{0:hh:mm tt}", value));
			}
			else {
				return String.Format(format, string.Format(Application.Context.GetString(Resource.String.tomorrow)), ((DateTime)value).ToString("yyy MMM dd", cui), String.Format("{0:hh:mm tt}", value));
			}
        }
        #endregion
    }
}
