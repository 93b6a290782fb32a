namespace BRIRENEX.Mobile
{
    /// <summary>
    /// A MediaTypes class also exists in BRIRENEX.Mobile.Services. Importing both namespaces makes the
    /// name ambiguous.
    /// </summary>
    public static class MediaTypes
    {
        public const string Json = "application/json";
    }
}
