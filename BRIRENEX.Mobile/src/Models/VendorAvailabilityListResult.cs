/*
 * Response shapes for the calendar service: a list of VendorAvailability items, and a single
 * message string used by add, update and delete.
 */
using System.Collections.ObjectModel;
using BRIRENEX.Mobile.Core.Models;

namespace BRIRENEX.Mobile.Models
{
    public class VendorAvailabilityListResult
    {
        public ObservableCollection<VendorAvailability> Items { get; set; }


    }
    public class VendorAvailabilityResult
    {
        public string Message { get; set; }
    }
}
