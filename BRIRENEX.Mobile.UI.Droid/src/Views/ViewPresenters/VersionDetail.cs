/*
 * Reads the app's version name from its own package info through the Android package manager,
 * passing no flags.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using BRIRENEX.Mobile.Interfaces;

namespace BRIRENEX.Mobile.UI.Droid.Views.ViewPresenters
{
    public class VersionDetail : IVersionDetail
    {
        public string GetAppVersion()
        {
            PackageInfo info = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);
            return info.VersionName;
        }
    }
}
