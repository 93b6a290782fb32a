using System;

namespace BRIRENEX.Mobile
{
    /// <summary>
    /// The environment variable BRIRENEX_PUSH_SERVICE_URL, when set, takes the place of the push
    /// service URL below.
    /// </summary>
    internal class AzureSettings
    {
        public static readonly string AzureServiceUri = Environment.GetEnvironmentVariable("BRIRENEX_PUSH_SERVICE_URL") ?? "https://brirenex-push-service.example/";
        public const string AzureServiceKey = "<AZURE_SERVICE_KEY>";
        /// <summary>
        /// Same value as the literal API name AzureService invokes when registering a device.
        /// </summary>
        public const string AzureServiceName = "register_notifications";
    }
}
