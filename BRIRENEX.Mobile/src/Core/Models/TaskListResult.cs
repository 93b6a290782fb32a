/*
 * A page of tasks in an observable collection, with the count as text.
 */
using System.Collections.ObjectModel;

namespace BRIRENEX.Mobile.Core.Models
{
    public class TaskListResult
    {
        public ObservableCollection<Task> Items { get; set; }
        public string Count { get; set; }
    }
}
