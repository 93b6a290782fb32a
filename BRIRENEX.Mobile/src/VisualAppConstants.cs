/*
 * Holds two platform app keys, one for iOS and one for Android.
 */
namespace BRIRENEX.Mobile
{
    public class VisualAppConstants
    {
        public const string iOSAPPKey = "<IOS_APP_KEY>";
        public const string AndroidAPPKey = "<ANDROID_APP_KEY>";
    }
}
