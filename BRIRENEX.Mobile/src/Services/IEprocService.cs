/*
 * Fetches an EprocDataResult for a user credential, passing it to the success callback or an
 * exception to the error callback.
 */
using System;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Models;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Services
{
    public interface IEprocService
    {
        Task GetEprocDataAsync(UserCredential userCredential, Action<EprocDataResult> successAction, Action<Exception> errorAction);

    }
}
