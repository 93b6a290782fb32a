/*
 * Routes a launch from a notification by the stored login flag. When the app's private preferences
 * say a user is logged in, it records that the app was opened from a notification and asks the
 * view model to open the main view; otherwise it asks for the login view. The activity finishes
 * itself in both branches and is declared NoHistory, so it never stays on the back stack.
 */
using System.Diagnostics;

using Android.App;
using Android.Content.PM;
using Android.OS;
using BRIRENEX.Mobile.Core.ViewModels;
using MvvmCross.Platforms.Android.Views;
using BRIRENEX.Mobile.Core.Models;
using Android.Content;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using Android.Renderscripts;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    [Activity(Label = "Login", MainLauncher = false, Icon = "@drawable/icon", Theme = "@style/Theme.AppCompat.Light.NoTitle", NoHistory = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class NotificationView : BaseView<NotificationViewModel, object>
    {
        public new NotificationViewModel ViewModel
        {
            get { return (NotificationViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            ISharedPreferences sharedPreferences = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);

            if (sharedPreferences.GetBoolean("IsUserLoggedIn", false))
            {
                var editor = sharedPreferences.Edit();
                // Commit writes synchronously, so the flag is already stored before navigation
                // runs.
                editor.PutBoolean("IsNotification", true);
                editor.Commit();

                ViewModel.NavigateToMainViewCommand.Execute(null);
                Finish();
            }
            else
            {
                ViewModel.NavigateToLoginViewCommand.Execute(null);
                Finish();
            }
        }
    }
}
