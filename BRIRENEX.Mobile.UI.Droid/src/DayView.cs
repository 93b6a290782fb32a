/*
 * A calendar day cell that shows the date's day number and keeps the whole date in Date.
 */
using System;
using Android.Content;
using Android.Widget;

namespace BRIRENEX.Mobile.UI.Droid
{
    /// <summary>
    /// One day cell of CustomCalendarView.
    /// </summary>
    public class DayView : TextView
    {
        public DayView(Context context, DateTime date) : base(context)
        {
            Date = date;
            Text = date.Day.ToString();
        }

        public DateTime Date { get; }
    }
}
