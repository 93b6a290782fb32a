/*
 * Wraps the message string handed to RejectTaskAsync's success callback.
 */
namespace BRIRENEX.Mobile.Core.Models
{
    public class TaskRejectedResult
    {
        public string Message { get; set; }
    }
}
