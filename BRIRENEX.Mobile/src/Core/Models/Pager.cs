/*
 * Holds paging and ordering parameters passed to the task list requests.
 */
namespace BRIRENEX.Mobile.Core.Models
{
    public class Pager
    {
        public int Top { get; set; }
        public int Skip { get; set; }
        public string OrderBy { get; set; }
    }
}
