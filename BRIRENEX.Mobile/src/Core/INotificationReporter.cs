/*
 * Contract for handing a notification message string to some reporter.
 */
namespace BRIRENEX.Mobile.Core
{
    public interface INotificationReporter
    {
        void ReportNotification(string message);
    }
}
