/*
 * Formats a DateTime for display relative to today, using en-US names and week rules. Today shows
 * a string resource, dates in this week or month show the weekday and day, other dates this year
 * show day and month, and older or future years show the full date.
 */
using System;
using System.Text;

using Android.Content.Res;

using MvvmCross.Converters;

namespace BRIRENEX.Mobile.UI.Droid.ValueConverters
{
	public class CustomDateFormatValueConverter : MvxValueConverter
	{
		/// <summary>
		/// The fixed en-US culture keeps month and weekday names and week numbering the same
		/// whatever the device language is.
		/// </summary>
		static readonly System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
		static readonly System.Globalization.DateTimeFormatInfo Dfi = ci.DateTimeFormat;
		static readonly System.Globalization.Calendar Cal = Dfi.Calendar;
		/// <summary>
		/// "Today" is read on each use, so it follows the date across midnight while the app keeps
		/// running.
		/// </summary>
		static DateTime _today => DateTime.Today.Date;
		int _weekOfYear => Cal.GetWeekOfYear(_today, Dfi.CalendarWeekRule, Dfi.FirstDayOfWeek);
		bool _isToday;
		bool _isCurrentWeek;
		bool _isCurrentMonth;
		bool _isCurrentYear;

		/// <summary>
		/// The value must be a DateTime, because the cast throws otherwise. MinValue becomes an
		/// empty string. The _is fields are instance state that is overwritten on each call.
		/// </summary>
		public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var date = (DateTime)value;
			if (date == DateTime.MinValue) return string.Empty;

			_isToday = date.Date == _today;
			// Week and month count as current only in the current year.
			_isCurrentWeek = date.Year == _today.Year && Cal.GetWeekOfYear(date, Dfi.CalendarWeekRule, Dfi.FirstDayOfWeek) == _weekOfYear;
			_isCurrentMonth = date.Year == _today.Year && date.Month == _today.Month;
			_isCurrentYear = date.Year == _today.Year;
			if (_isToday)
			{
				return string.Format(Android.App.Application.Context.GetString(Resource.String.date_local_time_encoding), Array.Empty<object>());
			}

			// For example, a date three months ago in this year gives "07 Mar" style output, while
			// last year gives "yyyy MMM dd".
			if (!_isCurrentWeek && !_isCurrentMonth)
			{
				return _isCurrentYear ?
					date.ToString("dd", ci) + " " + date.ToString("MMM", ci):
					date.ToString("yyyy MMM dd", ci);
			}
			return date.ToString("ddd", ci) + " " + date.ToString("dd", ci);
		}
	}
}
