namespace BRIRENEX.Mobile.Services
{
    /// <summary>
    /// A MediaTypes class also exists in BRIRENEX.Mobile. Importing both namespaces makes the name
    /// ambiguous.
    /// </summary>
    public static class MediaTypes
    {
        public const string Json = "application/json";
    }
}
