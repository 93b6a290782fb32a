namespace BRIRENEX.Mobile
{
    /// <summary>
    /// Both base URLs end in a slash, so relative paths such as "identity" are appended after it.
    /// </summary>
    internal class ApplicationSettings
    {
        public const string BaseServiceUrl = "https://brirenex.vendor.example/api/v0/";
        public const string BaseVDBCalendarServiceUrl = "https://tmsvdbservice.vendor.example/api/";
    }
}
