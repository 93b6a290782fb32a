/*
 * Registers the Android application class, whose MvvmCross base starts the app with Setup and the
 * core App. The constructor accepts a JNI handle for the runtime.
 */
using System;
using System.Runtime;
using Android.App;
using Android.Content.Res;
using Android.Runtime;
using MvvmCross.Platforms.Android.Views;

namespace BRIRENEX.Mobile.UI.Droid
{
    [Application]
    public class MainApplication :
        MvxAndroidApplication<Setup, BRIRENEX.Mobile.Core.App>
    {
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }
}
