using System;

namespace BRIRENEX.Mobile
{
    /// <summary>
    /// Both base URLs end in a slash, so relative paths such as "identity" are appended after it.
    /// The environment variables BRIRENEX_SERVICE_URL and BRIRENEX_VDB_SERVICE_URL, when set,
    /// take the place of the URLs below.
    /// </summary>
    internal class ApplicationSettings
    {
        public static readonly string BaseServiceUrl = Environment.GetEnvironmentVariable("BRIRENEX_SERVICE_URL") ?? "https://brirenex.vendor.example/api/v0/";
        public static readonly string BaseVDBCalendarServiceUrl = Environment.GetEnvironmentVariable("BRIRENEX_VDB_SERVICE_URL") ?? "https://tmsvdbservice.vendor.example/api/";
    }
}
