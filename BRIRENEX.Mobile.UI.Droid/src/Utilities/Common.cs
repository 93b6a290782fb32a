/*
 * Holds static UI state that the screens share: popup, click and orientation flags, the current
 * task and its detail view model, and notification and error-logging helpers. ResetParameter puts
 * a group of these flags back to their starting values. ShowErrorMessage shows a one-button alert,
 * and ErrorLogger sends an error report.
 */
using System;
using Xamarin;
using Android.Content;
using Android.OS;
using System.Text;
using System.Collections.Generic;
using Android.Widget;
using Android.Graphics;
using MvvmCross.Platforms.Android;
using MvvmCross;
using Android.App;
using MvvmCross.ViewModels;
using MvvmCross.Binding.BindingContext;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters;

namespace BRIRENEX.Mobile.UI.Droid.Utilities
{
    public static class Common
    {
        public static bool IsRatePopupShow = false;
        public static bool OrientationPopup = false;
        public static bool _mClicked = false;
        public static bool firstLaunch = false;
        public static bool portrait = false;
        public static bool landscape = false;
        public static bool orientationChange = false;
		public static bool closeDrawer = true;
        public static bool IsAccountViewOpen = false;
        public static bool IsRejectConfirmPopupShow = false;
        public static bool IsRejectAlertPopupShow = false;
        public static bool IsFirstResume = true;
        public static bool newClick = true;
        public static bool acceptClick = false;
        public static bool rejectClick = false;
        public static bool IsDetailLoaded = false;
        public static bool IsBackFromTaskDetail = false;
        public static bool NoNetworkAvailable = false;
        public static bool LoginFirstTime = false;
        public static string UserName { get; set; }

        /// <summary>
        /// Operating System Version / SDK Version used to check whether Kindle device is having OS version greater than Lollipop.
        /// </summary>
        public static BuildVersionCodes currentapiVersion = Build.VERSION.SdkInt;
        public static bool dialogForKindleDevice = false;

        public static Task _Task { get; set; }
		public static TaskDetailViewModel _TaskDetailViewModel { get; set; }

        /// <summary>
        /// Masks out the screen-size bucket and compares it with SizeLarge, so large and xlarge
        /// screens count as tablets and small and normal screens do not.
        /// </summary>
        public static bool IsTablet(Context context)
        {
            return (context.Resources.Configuration.ScreenLayout
                    & Android.Content.Res.ScreenLayout.SizeMask) >= Android.Content.Res.ScreenLayout.SizeLarge;
        }

        /// <summary>
        /// Restores the popup, orientation, drawer and click flags to their initial values;
        /// _mClicked, IsDetailLoaded, IsBackFromTaskDetail, NoNetworkAvailable, LoginFirstTime,
        /// dialogForKindleDevice and UserName keep whatever they hold.
        /// </summary>
        internal static void ResetParameter()
        {
            IsRatePopupShow = false;
            OrientationPopup = false;
            firstLaunch = false;
            portrait = false;
            landscape = false;
            orientationChange = false;
            closeDrawer = true;
            IsAccountViewOpen = false;
            IsRejectConfirmPopupShow = false;
            IsRejectAlertPopupShow = false;
            IsFirstResume = true;
            newClick = true;
            acceptClick = false;
            rejectClick = false;
        }

        internal static void ShowErrorMessage(string title, string message)
        {
            // The alert is attached to the activity that MvvmCross tracks as currently on top, and
            // that activity is cast to a Context for the builder.
            var currentTop = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity as IMvxBindingContextOwner;

            var builder = new AlertDialog.Builder((Context)currentTop);
            builder.SetTitle(title);
            builder.SetMessage(message);
            // The only button uses the cancel string and has an empty handler, so tapping it just
            // closes the dialog.
            builder.SetPositiveButton(Resource.String.cancelvalue, (s, e) =>
            {
            });
            builder.Show();
        }
		public static NotificationManager manager { get; set; }
        public static StringBuilder ErrorBuilder { get; set; }

        /// <summary>
        /// Reports the exception to Insights at warning severity and attaches the platform tag,
        /// stack trace, message and the caller-supplied method name as key-value data.
        /// </summary>
        internal static void ErrorLogger(Exception ex, string methodName)
        {
            // Track error
            Dictionary<String, String> errors = new Dictionary<string, string> {
                { "Platform", "droid" },
                { "Source file", ex.StackTrace },
                { "Exception", ex.Message },
                { "Method name", methodName }
            };

            Insights.Report(ex, errors, Insights.Severity.Warning);

        }
    }
}
