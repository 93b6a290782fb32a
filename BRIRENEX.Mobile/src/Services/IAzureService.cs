/*
 * Holds a push identifier, exposes a registration id, and registers a user's push identifier and
 * platform with notification hubs through callbacks.
 */
using System;
using System.Threading.Tasks;

namespace BRIRENEX.Mobile.Services
{
    public interface IAzureService
    {
        void SetPushIdentifier(string pushIdentifier);
        string GetRegistrationId();
        Task RegisterWithNotificationHubsAsync(string userName, string pushIdentifier, string userId, string platform, Action<string> success, Action<Exception> error);
    }
}
