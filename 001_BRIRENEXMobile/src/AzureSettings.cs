namespace BRIRENEX.Mobile
{
    internal class AzureSettings
    {
        public const string AzureServiceUri = "https://brirenex-push-service.example/";
        public const string AzureServiceKey = "<AZURE_SERVICE_KEY>";
        /// <summary>
        /// Same value as the literal API name AzureService invokes when registering a device.
        /// </summary>
        public const string AzureServiceName = "register_notifications";
    }
}
