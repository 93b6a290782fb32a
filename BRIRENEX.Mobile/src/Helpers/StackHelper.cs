using BRIRENEX.Mobile.Core.Models;

namespace BRIRENEX.Mobile.Helpers
{
    /// <summary>
    /// Pairs a Task from BRIRENEX.Mobile.Core.Models with an IsAccept flag.
    /// </summary>
    public class StackHelper
    {
        public bool IsAccept { get; set; }
        public Task _Task { get; set; }
    }
}
