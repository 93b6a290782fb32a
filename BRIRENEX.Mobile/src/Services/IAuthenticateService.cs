/*
 * Authentication and user calls that report through callbacks. Signing in takes a credential and
 * returns a credential. Fetching the user, pinging, and setting or reading the push-notification
 * flag are keyed by a security token. Results go to the success action and exceptions to the error
 * action.
 */
using System;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Core.Models;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Services
{
    public interface IAuthenticateService
    {
        Task AuthenticateAsync(UserCredential userCredential, Action<UserCredential> success, Action<Exception> error);
        Task GetUserAsync(string securityToken, Action<User> successAction, Action<Exception> errorAction);
        Task PingAsync(string securityToken, Action<string> successAction, Action<Exception> errorAction);
        Task SetUserMobilePushNotification(string securityToken, bool flagMobilePushNotification, Action<string> successAction, Action<Exception> errorAction);
        Task GetUserMobilePushNotification(string securityToken, Action<bool> successAction, Action<Exception> errorAction);
    }
}
