/*
 * Describes a task list kind (new, accepted or rejected) with a display name and a task count.
 */
namespace BRIRENEX.Mobile.Core.Models
{
    public enum TaskTypeEnum : long
    {
        NewList = 0,
        AcceptedList = 1,
        RejectedList = 2
    }

    public class TaskType
    {
        public TaskTypeEnum TaskTypeId { get; set; }
        public string TaskTypeName { get; set; }
        public int TaskCount { get; set; }
    }
}
