/*
 * One vendor availability calendar event: id, title, description, start and end times, a global
 * flag and the user name.
 */
using System;

namespace BRIRENEX.Mobile.Core.Models
{
    public class VendorAvailability
    {
        public int AvailabilityId { get; set; }
        public string EventTitle { get; set; }
        public string EventDescription { get; set; }
        public DateTime EventStart { get; set; }
        public DateTime EventEnd { get; set; }
        public bool GlobalEvent { get; set; }
        public string UserName { get; set; }
    }
}
