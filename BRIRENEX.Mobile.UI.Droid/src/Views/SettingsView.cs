/*
 * Defines the settings screen: a base class that fixes the view model and navigation types, and an
 * activity that builds the screen, styles its action bar and wires three controls to the view
 * model. The push switch sets IsPushNotificationEnabled and runs SetPushUserProfileCommand with
 * the switch's new state. The help link opens a web page, and the feedback link runs
 * FeedbackCommand. Changes coming back from the view model are handled in
 * HandlePropertyChangeEvent, which shows or dismisses a loading overlay and re-checks the switch.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.Plugin.WebBrowser.Platforms.Android;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Platforms.Android.Views;
using System;
using System.ComponentModel;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using static BRIRENEX.Mobile.Core.ViewModels.SettingsViewModel;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using Android.Support.V4.App;
using AndroidX.Fragment.App;
using System.Diagnostics;
using Activity = Android.App.Activity;
using Xamarin.Essentials;
using AndroidHUD;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    /// <summary>
    /// Settings view
    /// </summary>
    public abstract class BaseSettingsView : BaseView<SettingsViewModel, NavigationSettings>
    { }

    /// <summary>
    /// ConfigurationChanges lists orientation and screen size, so rotating calls
    /// OnConfigurationChanged instead of recreating the activity.
    /// </summary>
    [Activity(Label = "SettingsView", NoHistory = false, Icon = "@drawable/icon", Theme = "@style/Theme.AppCompat.Light.DarkActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SettingsView : BaseSettingsView
    {
        /// <summary>
        /// The push switch of this screen.
        /// </summary>
        public Android.Widget.Switch togglebutton;
        Activity parentActivity;
        AndroidX.Fragment.App.FragmentTransaction ft;

        public event PropertyChangedEventHandler PropertyChanged;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SettingsView);

            // Phones are locked to portrait, while tablets keep the orientation the system gives
            // them.
            if (!global::BRIRENEX.Mobile.UI.Droid.Utilities.Common.IsTablet(this))
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
            string titleMessage = string.Format(GetString(Resource.String.title_settings));
            SupportActionBar.Title = titleMessage;
            SupportActionBar.SetIcon(Resource.Drawable.action_bar_icon);

            //Creating a object for Drawable colorDrawable and set the color from ParseColor static method.
            ColorDrawable colorDrawable = new ColorDrawable(Color.ParseColor("#f78a15"));

            //Set the color as a background drawable to the toolbar.
            SupportActionBar.SetBackgroundDrawable(colorDrawable);

            // The lookup must follow SetContentView, because before the layout is set FindViewById
            // finds no view.
            togglebutton = FindViewById<Android.Widget.Switch>(Resource.Id.togglebutton);

            
            // Click fires after the switch has toggled, so Checked already holds the state the
            // user chose. Setting Checked from code, as HandlePropertyChangeEvent does, does not
            // raise Click.
            togglebutton.Click += (o, e) => {
                if (togglebutton.Checked)
                {
                    ViewModel.IsPushNotificationEnabled = true;
                    ViewModel.SetPushUserProfileCommand.Execute(true);
                }
                else
                {
                    ViewModel.IsPushNotificationEnabled = false;
                    ViewModel.SetPushUserProfileCommand.Execute(false);

                }
            };



            TextView Txt_NavigateToHelp = FindViewById<TextView>(Resource.Id.TxtNavigateToHelp);
            Txt_NavigateToHelp.Click += (o, e) => {

                // A new browser task is created on each click, and because NoHistory is false this
                // screen stays underneath the opened page.
                IMvxWebBrowserTask webBrowserTask = new MvxWebBrowserTask();
                webBrowserTask.ShowWebPage("https://help.example/AndroidInstructionManual.html");

            };
          
            TextView Txt_SendFeedback = FindViewById<TextView>(Resource.Id.TxtSendFeedback);
            Txt_SendFeedback.Click += (o, e) => {

                ViewModel.FeedbackCommand.Execute(null);

            };

           

         

            // When view model property change
            ViewModel.PropertyChanged += HandlePropertyChangeEvent;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Enabling home-as-up with a custom icon shows the Home item that
            // OnOptionsItemSelected handles.
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.back_button_new);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // Android.Resource.Id.Home is the id of the action bar's up button. Finish closes the
            // screen, and the base call still runs afterwards.
            if (id == Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Called when property changed.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">Property changed arguments</param>
        void HandlePropertyChangeEvent(object sender, PropertyChangedEventArgs e)
        {
            // Any exception from the overlay or from reading the view model is logged and
            // swallowed, so a property change cannot crash the activity.
            try
            {
                if (e.PropertyName == "IsLoading")
                {
                    // A false IsLoading dismisses the overlay, and a true value shows it with a
                    // 30-second timeout.
                    if (!ViewModel.IsLoading)
                    {
                        AndHUD.Shared.Dismiss(this);
                    }
                    else
                    {
                        AndHUD.Shared.Show(this, string.Format(Application.Context.GetString(Resource.String.message_loading)), -1, MaskType.Black, TimeSpan.FromSeconds(30));
                    }
                }
                else if (e.PropertyName == "IsPushNotificationEnabled" && ViewModel.IsPushNotificationEnabled == true)
                {
                    // Push turning on shows the overlay and checks the switch; it stays until
                    // IsLoading turns false or the timeout ends.
                    AndHUD.Shared.Show(this, string.Format(Application.Context.GetString(Resource.String.message_loading)), -1, MaskType.Black, TimeSpan.FromSeconds(30));
                    // Only a true value re-checks the switch, which keeps it in step when the view
                    // model turns push on by itself. A false value changes nothing on screen.
                    togglebutton.Checked = true;
                }
            }
            catch (Exception ex)
            {
                // The text names the source of the error in the log entry.
                Common.ErrorLogger(ex, "SettingView HandlePropertyChangeEvent");
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            global::BRIRENEX.Mobile.UI.Droid.Utilities.Common.IsTablet(this);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Because the activity is not recreated on rotation, the icon and background set in
            // OnCreate are applied again here.
            SupportActionBar.SetIcon(Resource.Drawable.action_bar_icon);

            //Creating a object for Drawable colorDrawable and set the color from ParseColor static method.
            ColorDrawable colorDrawable = new ColorDrawable(Color.ParseColor("#f78a15"));

            //Set the color as a background drawable to the toolbar.
            SupportActionBar.SetBackgroundDrawable(colorDrawable);
        }
    }
}
