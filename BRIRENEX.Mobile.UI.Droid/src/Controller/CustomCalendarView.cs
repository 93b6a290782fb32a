/*
 * Builds a month calendar in code: a header of previous/next arrows around the month title, then
 * rows of day cells that Draw throws away and rebuilds on each call. The shown month lives in
 * _month, and the arrows, refreshCalendar and the two event-colour switches each end in Draw. The
 * listener gets Java dates: one for a tapped day and, after an arrow tap only, one for the new
 * month's 1st; refreshCalendar does not notify it. Java milliseconds and DateTime are converted in
 * local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace BRIRENEX.Mobile.UI.Droid.Controller
{
    /// <summary>
    /// A month of day cells, a title and previous/next buttons. Tapping a day or changing the
    /// month tells the listener; the days in EventColorDates are coloured on request (those whose
    /// flag is set in blue, the others in grey).
    /// </summary>
    public class CustomCalendarView : LinearLayout
    {
        private readonly TextView _title;
        private readonly LinearLayout _days;
        /// <summary>
        /// Always the 1st of the shown month at midnight; Draw's grid start and month bounds depend
        /// on that.
        /// </summary>
        private DateTime _month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        private CalendarListener _listener;
        private bool _showOverflowDate = true;
        private bool _showEventColors;

        public CustomCalendarView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = Orientation.Vertical;
            var header = new LinearLayout(context);
            var previous = new TextView(context) { Text = "<" };
            _title = new TextView(context);
            var next = new TextView(context) { Text = ">" };
            previous.Click += (s, e) => ChangeMonth(-1);
            next.Click += (s, e) => ChangeMonth(1);
            header.AddView(previous);
            header.AddView(_title);
            header.AddView(next);
            AddView(header);
            _days = new LinearLayout(context) { Orientation = Orientation.Vertical };
            AddView(_days);
        }

        /// <summary>
        /// Read only while event colours are on. A day matches on the date part, and the first
        /// matching entry wins.
        /// </summary>
        public List<Tuple<DateTime, bool>> EventColorDates { get; set; } = new List<Tuple<DateTime, bool>>();

        /// <summary>
        /// Java's numbering: 1 is Sunday.
        /// </summary>
        public int FirstDayOfWeek { get; private set; } = 1;

        /// <summary>
        /// Neither this setter nor the overflow one redraws, so call refreshCalendar or
        /// RefreshCommand afterwards.
        /// </summary>
        public void setFirstDayOfWeek(int firstDayOfWeek) => FirstDayOfWeek = firstDayOfWeek;

        public void setShowOverflowDate(bool showOverflowDate) => _showOverflowDate = showOverflowDate;

        public void setCalendarListener(CalendarListener listener) => _listener = listener;

        public void refreshCalendar(Java.Util.Calendar calendar)
        {
            var date = DateTimeOffset.FromUnixTimeMilliseconds(calendar.TimeInMillis).LocalDateTime;
            _month = new DateTime(date.Year, date.Month, 1);
            Draw();
        }

        public void setEventColorDate()
        {
            _showEventColors = true;
            Draw();
        }

        public void setDeleteEventColorDate()
        {
            _showEventColors = false;
            Draw();
        }

        public void RefreshCommand() => Draw();

        private void ChangeMonth(int months)
        {
            _month = _month.AddMonths(months);
            Draw();
            _listener?.onMonthChanged(ToJavaDate(_month));
        }

        /// <summary>
        /// Rows of seven days from the week that holds the 1st; days of the neighbouring months
        /// are left blank unless overflow dates are shown.
        /// </summary>
        private void Draw()
        {
            _title.Text = _month.ToString("MMMM yyyy");
            _days.RemoveAllViews();
            // Backs up to the first cell of the week that holds the 1st. DayOfWeek counts Sunday
            // as 0 and FirstDayOfWeek counts it as 1, hence the minus 1. Adding 7 before % 7 keeps
            // the offset in 0..6 for a FirstDayOfWeek of 1..7. E.g. the 1st on a Wednesday (3)
            // with Monday first (2): (3 - 1 + 7) % 7 = 2, so the grid starts two days earlier.
            var start = _month.AddDays(-(((int)_month.DayOfWeek - (FirstDayOfWeek - 1)) + 7) % 7);
            // Adds weeks while one starts before next month's 1st, which gives four to six rows.
            for (var weekStart = start; weekStart < _month.AddMonths(1); weekStart = weekStart.AddDays(7))
            {
                var week = new LinearLayout(Context);
                for (int i = 0; i < 7; i++)
                {
                    var day = weekStart.AddDays(i);
                    var cell = new DayView(Context, day);
                    // Blank overflow cells get no click handler, so only days that are shown can
                    // be selected.
                    if (day.Month != _month.Month && !_showOverflowDate)
                        cell.Text = string.Empty;
                    else
                        cell.Click += (s, e) => _listener?.onDateSelected(ToJavaDate(day));
                    // day is at midnight, so Item1.Date matches it whatever time Item1 carries.
                    var mark = _showEventColors ? EventColorDates?.FirstOrDefault(d => d.Item1.Date == day) : null;
                    if (mark != null)
                        cell.SetBackgroundColor(mark.Item2 ? Color.Blue : Color.Gray);
                    week.AddView(cell);
                }
                _days.AddView(week);
            }
        }

        private static Java.Util.Date ToJavaDate(DateTime date) =>
            new Java.Util.Date(new DateTimeOffset(date).ToUnixTimeMilliseconds());
    }
}
