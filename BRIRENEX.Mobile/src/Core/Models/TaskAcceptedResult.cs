/*
 * Wraps the message string handed to AcceptTaskAsync's success callback.
 */
namespace BRIRENEX.Mobile.Core.Models
{
    public class TaskAcceptedResult
    {
        public string Message { get; set; }
    }
}
