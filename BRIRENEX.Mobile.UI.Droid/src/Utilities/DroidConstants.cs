using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Core.ViewModels;
namespace BRIRENEX.Mobile.UI.Droid.Utilities
{
    /// <summary>
    /// App-wide settings and shared state held in plain statics with no locking.
    /// </summary>
    public static class DroidConstants
    {
        public const string ApplicationURL = @"https://YOUR_APP_NAME.azure-mobile.net/";
        public const string ApplicationKey = "YOUR_APP_KEY";

        public const string SenderID = "YOUR_SENDER_ID"; // Google API Project Number
        public const string Project_Name = "brirenex.mobile.ui.droid";
        public static string DeviceRegistrationID { get; set; }


        public static readonly string GroupKey = "Brirenex_Group"; // Group for Messages

        public static bool isBackFromDetail { get; set; }
        /// <summary>
        /// Tells if we have need to execute refresh command based on push notification.
        /// </summary>
        public static bool DroidRefreshCommand { get; set; }
        /// <summary>
        /// Suppresses the loading overlay in BindableProgress and is cleared there when a refresh
        /// ends.
        /// </summary>
        public static bool IsBusy { get; set; }
        public static bool IsPushRegistered { get; set; }

        // Stack Helper for navigation
		public static StackHelper _StackHelper { get; set; }

        public static int NotifyCounter { get; set; }

		public static MainViewModel MainViewModel { get; set; }

		public static bool IsUserLoggedIn { get; set; }

        public static int hitCount { get; set; }
    }
}
