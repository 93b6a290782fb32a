/*
 * Vendor availability calendar calls keyed by a user credential: checking access, listing events,
 * and adding, updating or deleting one event. Each reports through callbacks, passing a bool, a
 * list result or a single result on success and an exception on error. Deletion takes only an
 * integer id instead of a full VendorAvailability object.
 */
using System;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Models;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Services
{ 
    public interface IVDBCalendarService
    {
        Task CheckVendorAvailabilityAccessAsync(UserCredential userCredential, Action<bool> successAction, Action<Exception> errorAction);
        Task GetVendorAvailabilityListAsync(UserCredential userCredential, Action<VendorAvailabilityListResult> successAction, Action<Exception> errorAction);
        Task AddVendorAvailabilityListAsync(UserCredential userCredential, VendorAvailability vendorAvailibility,
            Action<VendorAvailabilityResult> successAction, Action<Exception> errorAction);
        Task UpdateVendorAvailabilityListAsync(UserCredential userCredential, VendorAvailability vendorAvailibility,
            Action<VendorAvailabilityResult> successAction, Action<Exception> errorAction);
        Task DeleteVendorAvailabilityListAsync(UserCredential userCredential, int id,
            Action<VendorAvailabilityResult> successAction, Action<Exception> errorAction);
    }
}
