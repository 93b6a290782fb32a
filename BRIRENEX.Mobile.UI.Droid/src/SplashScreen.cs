/*
 * Launcher activity that shows the splash layout while MvvmCross setup runs. NoHistory drops it
 * from the back stack once the next screen opens. Phones are locked to portrait, tablets are left
 * free to rotate, and permission results are passed on to Xamarin.Essentials.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Nio.FileNio;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Views;
using BRIRENEX.Mobile.Core;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using Xamarin.Essentials;
using Platform = Xamarin.Essentials.Platform;

namespace BRIRENEX.Mobile.UI.Droid
{
	[Activity(Label = "BRIRENEX Tasks", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/MyActionBarSplash", NoHistory = true)]
	public class SplashScreen : MvxSplashScreenActivity
	{

		public SplashScreen() : base(Resource.Layout.SplashScreen)
		{
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// IsTablet is checked after base.OnCreate, so only devices below the large size class
			// are forced into portrait.
			if (!IsTablet(this))
			{
				this.RequestedOrientation = ScreenOrientation.Portrait;
			}
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// Essentials needs these results to complete the permission requests it started, so
			// they are forwarded before the base handling.
			Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		public static bool IsTablet(Context context)
		{
			// The size bits are masked out of ScreenLayout. A normal screen (2) is below large
			// (3), so the method returns false, while large or xlarge returns true.
			return ((int)context.Resources.Configuration.ScreenLayout
				& (int)ScreenLayout.SizeMask) >= (int)ScreenLayout.SizeLarge
				|| ((int)context.Resources.Configuration.ScreenLayout
				& (int)ScreenLayout.SizeMask) == (int)ScreenLayout.SizeXlarge;
		}
	}
}
