/*
 * Hook interface that is handed a DayView cell to decorate.
 */
using Java.Util.Functions;

namespace BRIRENEX.Mobile.UI.Droid
{
    public interface DayDecorator
    {
        void decorate(DayView cell);
    }
}
