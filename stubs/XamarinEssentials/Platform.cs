// Stand-in for Xamarin.Essentials.Platform (Android): permission results handed to Essentials.
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>Essentials has no pending permission requests on the stand-in device, so there is nothing to complete.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
