/*
 * Callback contract receiving a selected Java date and a month change.
 */
namespace BRIRENEX.Mobile.UI.Droid
{
    public interface CalendarListener
    {
        void onDateSelected(Java.Util.Date date);

        void onMonthChanged(Java.Util.Date time);
    }
}
