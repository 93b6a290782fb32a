/*
 * Implements the Android login screen: it prepares a log file and push-notification registration
 * when it is created, lets the user enter credentials and sign in, and can post push
 * notifications. OnCreate resets several shared preferences, clears the stored DeviceId and starts
 * the Play services check and Firebase registration, which record readiness in the
 * IsPushRegistered preference. A sign-in tap or the Enter key runs HandleLoginClick, which checks
 * the network and the fields, settles the push identifier, and then either authenticates at once
 * or first polls IsPushRegistered for up to 30 seconds. AuthenticateUser fills the view model's
 * credential and runs its authenticate command. The view model's IsLoading changes then drive the
 * progress HUD and the sign-in button through a PropertyChanged handler.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Method;
using MvvmCross.Platforms.Android.Views;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using System;
using MvvmCross.Plugin.WebBrowser.Platforms.Android;
using Android.Gms.Common;
using Android.Util;
using Android.Widget;
using Firebase.Iid;
using Firebase.Messaging;
using BRIRENEX.Mobile.UI.Droid.PushNotification;
using System.Threading;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Android.Graphics;
using AndroidHUD;
using Java.IO;
using System.Text;
using Android.Text.Style;
using Network = BRIRENEX.Mobile.UI.Droid.Utilities.NetworkHandler;
using Java.Lang;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Exceptions;
using AndroidX.Core.App;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    /// <summary>
    /// SingleTop launch mode means an intent aimed at an instance already on top is delivered to
    /// OnNewIntent instead of creating a second login activity.
    /// </summary>
    [Activity(Label = "Login", Icon = "@drawable/icon", Theme = "@style/Theme.AppCompat.Light.NoTitle", MainLauncher = false, NoHistory = false, LaunchMode = LaunchMode.SingleTop)]
    public class LoginView : BaseLoginView
    {
        private Network _Network = new Network();
        /// <summary>
        /// Static log file target, assigned in OnCreate; generateNoteOnSD writes to it, so OnCreate
        /// must have run before that static method is called.
        /// </summary>
        public static Java.IO.File gpxfile;
        public string kindleAppendText = "Logs";
        public static LoginView LoginViewStatic { get; set; }

        TextView txtUserName;
        TextView txtPassword;
        TextView txtTenant;
        Button buttonfont;
        Button btnSignIn;
        TextView txtcredentials, txtcredentialssave;
        bool isLoadingState = false;
        int _AlreadySelectedPostion;
        bool _IsStateViewActive = false;

        private string ModelName = Android.OS.Build.Model;
        private string ManufacturerName = Android.OS.Build.Manufacturer;
        private string ProductName = Android.OS.Build.Product;
        TextView txtClickHere;
        string deviceId;
        CheckBox savePassword;
        private ImageView _btnHelp;

        private TextView _txtHelpInfo;

        /// <summary>
        /// To check whether network is available or not.
        /// </summary>
        private bool IsNetworkAvailable;

        //Client Log
        /// <summary>
        /// To store error logs given by the user
        /// </summary>
        public static Java.IO.File root;

        /// <summary>
        /// Mirrors the save-password checkbox so OnResume can put the checkbox and its hint back
        /// into the same state.
        /// </summary>
        public bool checkbox_value;
        private NotificationManager notificationManager;
        private string playStoreVersion;

        /// <summary>
        /// Gets the notification manager.
        /// </summary>
        /// <value>The notification manager.</value>
        private NotificationManager NotificationManager
        {
            // Lazily fetches the system notification service on first access and reuses the cached
            // instance afterwards.
            get
            {
                if (notificationManager == null)
                {
                    notificationManager = (NotificationManager)GetSystemService(NotificationService);
                }

                return notificationManager;
            }
        }

        /// <summary>
        /// Hides the base ViewModel with a typed view; the getter casts, so the base view model
        /// must be a LoginViewModel.
        /// </summary>
        public new LoginViewModel ViewModel
        {
            get { return (LoginViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Only the phone check is done here: devices that do not count as tablets are locked
            // to portrait, and tablets may rotate.
            if (!Common.IsTablet(this))
            {
               RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
               
            }

            // The log folder sits directly under external storage; Mkdir creates only this last
            // level, and the log file inside it is kindleLog.txt.
            Java.IO.File dir = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, "BRIRENEX Mobile");
            if (!dir.Exists())
            {
                dir.Mkdir();
            }
            gpxfile = new Java.IO.File(dir, "kindleLog.txt");
            // Starts the notification counter at zero whenever the login screen is created.
            DroidConstants.NotifyCounter = 0;

            base.OnCreate(bundle);

            var prefAppData = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
            var editor = prefAppData.Edit();
            // This value is only staged here; it is written by the Commit on whichever path runs
            // next.
            editor.PutBoolean("IsUserLoggedIn", false);
           

            deviceId = prefAppData.GetString("DeviceId", string.Empty);


            // On the very first launch the flag is stored as false and a fresh LoginView is
            // started in a cleared task, then this instance is finished, although the rest of
            // OnCreate still runs.
            if (prefAppData.GetBoolean("LaunchFirst", true))
            {
                editor.PutBoolean("LaunchFirst", false);
                editor.Commit();

                Intent intent = new Intent(this, typeof(LoginView));
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop | ActivityFlags.ClearTask);
                StartActivity(intent);
                this.Finish();
            }

            SetContentView(Resource.Layout.LoginScreen);
            // The stored DeviceId is removed and committed, so the re-read just below returns the
            // empty default.
            editor.Remove("DeviceId");
            editor.Commit();

            deviceId = prefAppData.GetString("DeviceId", string.Empty);
            // Because DeviceId was just cleared, this branch resets IsPushRegistered and the
            // static registration id, then runs the Play services check and starts Firebase
            // registration.
            if (string.IsNullOrEmpty(deviceId))
            {
                editor.PutBoolean("IsPushRegistered", false);
                editor.Commit();
                DroidConstants.DeviceRegistrationID = string.Empty;
                IsPlayServicesAvailable();
                RegisterWithFCM();
            }

            txtClickHere = FindViewById<TextView>(Resource.Id.txtClickHere);

            string clickableText = Android.App.Application.Context.GetString(Resource.String.ClickHereText);
            var spannableString = new SpannableStringBuilder(clickableText);
            var colorSpan = new ForegroundColorSpan(Color.Blue);
            var underlineSpan = new UnderlineSpan();
            // The click span runs the view model's ClickHereCommand; every span covers the whole
            // text, from index 0 to its length.
            var customClick = new CustomClickAbleSpan(ViewModel.ClickHereCommand);
            var boldSpan = new StyleSpan(TypefaceStyle.Bold);
            spannableString.SetSpan(colorSpan, 0, clickableText.Length, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(boldSpan, 0, clickableText.Length, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(underlineSpan, 0, clickableText.Length, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(customClick, 0, clickableText.Length, SpanTypes.ExclusiveExclusive);

            var appendText = Android.App.Application.Context.GetString(Resource.String.DontHaveAccount);
            txtClickHere.Append(appendText);
            txtClickHere.Append(" ");
            txtClickHere.Append(spannableString);
            // LinkMovementMethod is what lets a TextView pass taps to its clickable spans; without
            // it, the ClickHereCommand span would never fire.
            txtClickHere.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;


            string defaultText = this.Resources.GetString(Resource.String.DontHaveAccount);
            string customText = this.Resources.GetString(Resource.String.ClickHereText);

            txtUserName = FindViewById<EditText>(Resource.Id.txtUsername);
            txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
            txtcredentialssave = FindViewById<TextView>(Resource.Id.txtcredentialssave);

            txtcredentials = FindViewById<TextView>(Resource.Id.txtUsername);
            txtcredentials = FindViewById<TextView>(Resource.Id.txtPassword);
            txtcredentials = FindViewById<TextView>(Resource.Id.txtInstruction);
            txtcredentials = FindViewById<TextView>(Resource.Id.txtClickHere);
            buttonfont = FindViewById<Button>(Resource.Id.btnSignIn);
            // The save-credentials hint starts hidden and is shown only while the save-password
            // box is checked.
            txtcredentialssave.Visibility = ViewStates.Invisible;


          
            //таблетки
            if (IsTablet(this))
            {
                // Tablet layouts switch to bundled Roboto fonts, Black for the button and
                // instruction text and Light for the rest.
                TextView userNameView = FindViewById<TextView>(Resource.Id.txtUsername);
                TextView passwordView = FindViewById<TextView>(Resource.Id.txtPassword);
                TextView instructionView = FindViewById<TextView>(Resource.Id.txtInstruction);
                TextView clickHereView = FindViewById<TextView>(Resource.Id.txtClickHere);
                TextView credentialsSaveView = FindViewById<TextView>(Resource.Id.txtcredentialssave);
                Button signInButton = FindViewById<Button>(Resource.Id.btnSignIn);

                Typeface robotoBlackTypeface = Typeface.CreateFromAsset(Assets, "font/RobotoBlack.ttf");
                signInButton.SetTypeface(robotoBlackTypeface, TypefaceStyle.Normal);
                instructionView.SetTypeface(robotoBlackTypeface, TypefaceStyle.Normal);

                Typeface robotoLightTypeface = Typeface.CreateFromAsset(Assets, "font/RobotoLight.ttf");
                credentialsSaveView.SetTypeface(robotoLightTypeface, TypefaceStyle.Normal);
                clickHereView.SetTypeface(robotoLightTypeface, TypefaceStyle.Normal);
                passwordView.SetTypeface(robotoLightTypeface, TypefaceStyle.Normal);
                userNameView.SetTypeface(robotoLightTypeface, TypefaceStyle.Normal);
            }
            //таблетки
            savePassword = FindViewById<CheckBox>(Resource.Id.cbSavePassword);

            // Each click copies the new checked state into checkbox_value and shows or hides the
            // credentials hint to match.
            savePassword.Click += delegate
            {
                if (savePassword.Checked)
                {
                    checkbox_value = true;
                    txtcredentialssave.Visibility = ViewStates.Visible;
                }
                else
                {
                    checkbox_value = false;
                    txtcredentialssave.Visibility = ViewStates.Invisible;

                }
            };

            var btnSignIn = FindViewById<Button>(Resource.Id.btnSignIn);
            // Tapping sign in runs the same path as the Enter key in OnKeyUp and clears the static
            // back-from-detail flag.
            btnSignIn.Click += (sender, e) =>
            {
                HandleLoginClick();
                DroidConstants.isBackFromDetail = false;
            };

            _btnHelp = FindViewById<ImageView>(Resource.Id.btnInstruction);
            // The help icon and the instruction text both run InstructionCommand with the platform
            // argument "Droid".
            _btnHelp.Click += (s, e) =>
            {
                ViewModel.InstructionCommand.Execute("Droid");
            };

            _txtHelpInfo = FindViewById<TextView>(Resource.Id.txtInstruction);
            _txtHelpInfo.Click += (s, e) =>
            {
                ViewModel.InstructionCommand.Execute("Droid");
            };

            var loginViewSet = this.CreateBindingSet<LoginView, LoginViewModel>();
      
            // This handler turns the loading HUD on and off and closes the activity when the view
            // model asks for navigation.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            loginViewSet.Apply();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Restores the checkbox and hint from the mirrored field, for example after returning
            // from another activity.
            if (checkbox_value == true)
            {
                savePassword.Checked = true;
                txtcredentialssave.Visibility = ViewStates.Visible;
            }
            else
            {
                savePassword.Checked = false;
                txtcredentialssave.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Appends the text to the shared Common.ErrorBuilder and then writes the whole accumulated
        /// buffer to the log file. The FileWriter is opened without append mode, so each call
        /// replaces the file with everything gathered so far. For example, a call with "A" and then
        /// a call with "B" leave the file holding "AB".
        /// </summary>
        public static void generateNoteOnSD(string sBody)
        {
            try
            {

                // The shared builder is created on first use, so the log keeps growing across
                // calls until something else resets Common.ErrorBuilder.
                if (Common.ErrorBuilder == null)
                {
                    Common.ErrorBuilder = new System.Text.StringBuilder();
                }
                Common.ErrorBuilder.Append(sBody);
                System.Console.WriteLine("**********Common.ErrorBuilder Client:" + Common.ErrorBuilder.ToString());


                FileWriter writer = new FileWriter(gpxfile);
                FileInputStream fis = new FileInputStream(gpxfile);
                BufferedReader br = new BufferedReader(new FileReader(gpxfile));
                // The finally block closes the writer and both readers even if the append or flush
                // throws.
                try
                {
                    writer.Append(Common.ErrorBuilder.ToString());

                    writer.Flush();
                }
                finally
                {
                    writer.Close();
                    fis.Close();
                    br.Close();
                }
            }
            catch (IOException e)
            {
                e.PrintStackTrace();
            }
        }

        /// <summary>
        /// Handles two view model properties and ignores all others, and any exception thrown in
        /// here is swallowed.
        /// </summary>
        void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "IsLoading")
                {
                    var btnSignIn = FindViewById<Button>(Resource.Id.btnSignIn);

                    // View model changes can arrive off the UI thread, so the button and HUD
                    // updates are posted to the UI thread.
                    RunOnUiThread(() =>
                    {
                        if (ViewModel.IsLoading)
                        {
                            btnSignIn.Enabled = false;

                            // The HUD has no dismiss-on-tap action and times out after 30 seconds
                            // even if IsLoading never turns false.
                            AndHUD.Shared.Show(this, string.Format(Application.Context.GetString(Resource.String.LoadingText)), -1,
                               MaskType.Black, TimeSpan.FromSeconds(30), null, true, null, null);
                        }
                        else
                        {
                            btnSignIn.Enabled = true;
                            AndHUD.Shared.Dismiss(this);
                        }
                    });
                }
                // Closes the login activity once the view model signals that Android navigation
                // has happened.
                if (e.PropertyName.Equals("IsDroidNavigation") && ViewModel.IsDroidNavigation)
                {
                    this.Finish();
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        bool IsTablet(Android.Content.Context context)
        {
            // Masks out the screen-size bits of the layout configuration; size class large or
            // xlarge counts as a tablet.
            return (context.Resources.Configuration.ScreenLayout
               & Android.Content.Res.ScreenLayout.SizeMask) >= Android.Content.Res.ScreenLayout.SizeLarge;
        }

        protected override void OnNewIntent(Intent intent)
        {
            try
            {
                Bundle extras = intent.Extras;
                if (extras != null)
                {
                    // Tapping a notification built by NotifyNotification brings an intent that
                    // carries this extra; receiving it resets the unread counter shown on later
                    // notifications.
                    if (extras.ContainsKey("BrirenexNotification"))
                    {// Reset the device notification counter when notification clicked
                        DroidConstants.NotifyCounter = 0;
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            try
            {
                base.OnSaveInstanceState(outState);
                // The HUD is dismissed before the activity is torn down, and the fact that loading
                // was in progress is kept in the bundle.
                if (ViewModel.IsLoading)
                {
                    isLoadingState = true;
                    AndHUD.Shared.Dismiss(this);
                }

                var prefAppData = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
                var editor = prefAppData.Edit();
                // Records in preferences that an orientation change or other recreation happened.
                editor.PutBoolean("IsOrientationChange", true);
                editor.Commit();

                if (outState != null)
                {
                    outState.PutBoolean("_isLoadingState", isLoadingState);
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            try
            {
                base.OnRestoreInstanceState(savedInstanceState);
                _IsStateViewActive = true;
                // The saved flag is read back, but the view model's own IsLoading decides what
                // happens next.
                isLoadingState = savedInstanceState.GetBoolean("_isLoadingState");

                // If a login is still in flight, IsLoading is assigned again so the HUD removed in
                // OnSaveInstanceState can come back through ViewModel_PropertyChanged.
                if (ViewModel.IsLoading)
                {
                    isLoadingState = false;
                    ViewModel.IsLoading = true;
                }

            }
            catch (System.Exception ex)
            {
            }
        }

        #region VM functions       

        public override bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            // The Enter key signs in just like the sign-in button; other keys pass straight to the
            // base handler.
            if (keyCode.Equals(Keycode.Enter))
            {
                HandleLoginClick();
                DroidConstants.isBackFromDetail = false;
            }

            return base.OnKeyUp(keyCode, e);
        }

        /// <summary>
        /// Adapts the network helper's callbacks into two caller-supplied actions, one given the
        /// success result and one given the error.
        /// </summary>
        private async Task CheckForNetwork(Action<bool> SuccessAction, Action<System.Exception> ErrorAction)
        {
            await _Network.CheckNetwork(successResult =>
            {
                SuccessAction(successResult);
            }, errorResult =>
            {
                ErrorAction(errorResult);
            });
        }

        /// <summary>
        /// Builds the app-rating dialog. Each button passes a different rating status to
        /// SetAppRateStatus, and the RateNow button also opens the app's store page in a browser.
        /// </summary>
        private void Alert()
        {
            try
            {
                Android.App.AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle(Resource.String.Confirmation);
                alert.SetMessage(Resource.String.RatewDialog);

                alert.SetNegativeButton(Resource.String.RateNegative, (s, e) =>
                {
                    SetAppRateStatus(AppRateStausEnum.RateNow);

                    MvvmCross.Plugin.WebBrowser.IMvxWebBrowserTask task = new MvxWebBrowserTask();
                    task.ShowWebPage("https://play.google.com/store/apps/details?id=garveno.brirenex.notification&hl=en");
                });

                alert.SetNeutralButton(Resource.String.RateNeutral, (s, e) =>
                {
                    SetAppRateStatus(AppRateStausEnum.RemindMeLater);

                });
                alert.SetPositiveButton(Resource.String.RatePositive, (s, e) =>
                {
                    SetAppRateStatus(AppRateStausEnum.Never);
                });
            }
            catch (System.Exception ex)
            {
                // Builder failures are logged under the tag "AssignTaskFragment_AppRating".
                Common.ErrorLogger(ex, "AssignTaskFragment_AppRating");
            }
        }

        /// <summary>
        /// Does nothing while no view model is attached; otherwise the chosen status goes to
        /// AppRateCommand.
        /// </summary>
        public void SetAppRateStatus(AppRateStausEnum enumAppRateStausEnum)
        {
            if (ViewModel != null)
            {
                ViewModel.AppRateCommand.Execute(enumAppRateStausEnum);
            }
        }

        private void ShowErrorMessage(string title, string message)
        {
            try
            {
                // The current top activity is resolved through the MvvmCross container and used as
                // the dialog context, so the dialog shows over whichever activity is on top, not
                // necessarily this one.
                var activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity as MvvmCross.Binding.BindingContext.IMvxBindingContextOwner;

                var alert = new Android.App.AlertDialog.Builder((Context)activity);
                alert.SetTitle(title);
                alert.SetMessage(message);

                // The OK button only closes the dialog.
                alert.SetPositiveButton(Resource.String.OkText, (s, e) =>
                {
                    return;
                });

                alert.Show();
            }
            catch (System.Exception ex)
            {
                //Do Nothing
            }
        }

        /// <summary>
        /// Runs the whole sign-in flow: the network check, field validation, choosing the push
        /// identifier, and then either authenticating at once or waiting for push registration.
        /// Only MvxException is caught here; it dismisses the HUD, shows the message and logs it.
        /// </summary>
        private void HandleLoginClick()
        {
            Common.LoginFirstTime = true;
            // Starts false and is set to true only by the success callback; if it is still false
            // at the check below, the connection error is shown and login stops.
            bool IsNetworkAvailable = false;
            CheckForNetwork(res =>
            {
                IsNetworkAvailable = res;
            }, err =>
            {
                IsNetworkAvailable = false;
            }
                );


            if (!IsNetworkAvailable)
            {
                string strConnectionErrorTitle = string.Format(GetString(Resource.String.UrlNotFoundTitle));
                string strConnectionError = string.Format(GetString(Resource.String.UrlNotFoundMessage));
                Common.ShowErrorMessage(strConnectionErrorTitle, strConnectionError);
                return;
            }

            try
            {
                // If either field is empty, one message lists each missing field on its own line.
                // For example, with both empty it holds the user-name error, then the password
                // error.
                if (txtUserName.Text.ToString().Length == 0 || txtPassword.Text.ToString().Length == 0)
                {
                    string strErrorMessage = "";
                    string strErrorTitle = string.Format(GetString(Resource.String.InvalidLogin));
                    string strPassword = string.Format(GetString(Resource.String.ValidationErrorPassword));
                    string strusername = string.Format(GetString(Resource.String.ValidationErrorUserName));


                    if (txtUserName.Text.ToString().Length == 0)
                    {
                        strErrorMessage = strErrorMessage + strusername + "\r\n";
                    }
                    if (txtPassword.Text.ToString().Length == 0)
                    {
                        strErrorMessage = strErrorMessage + strPassword + "\r\n";
                    }

                    ShowErrorMessage(strErrorTitle, strErrorMessage);
                }
                else
                {
                    #region device has reset => so Device Id will be empty
                    // With neither a stored DeviceId nor an FCM id, the token is read straight
                    // from FirebaseInstanceId. That token is stored only in RegistrationID, so
                    // DeviceRegistrationID stays unchanged here.
                    if (string.IsNullOrEmpty(deviceId) && string.IsNullOrEmpty(MyFirebaseMessagingService.RegistrationID))
                    {
                        FirebaseInstanceId firebaseInstanceId = FirebaseInstanceId.Instance;
                        MyFirebaseMessagingService.RegistrationID = FirebaseInstanceId.Instance.Token;
                    }
                    else if (!string.IsNullOrEmpty(MyFirebaseMessagingService.RegistrationID))
                    {
                        DroidConstants.DeviceRegistrationID = MyFirebaseMessagingService.RegistrationID;
                    }
                    #endregion
                    // With still no identifier, the flow waits for registration on API level 26
                    // and below, polling on a thread-pool thread with the HUD showing, and
                    // authenticates directly on newer versions.
                    if (string.IsNullOrEmpty(deviceId) && string.IsNullOrEmpty(DroidConstants.DeviceRegistrationID))
                    {
                        ViewModel.IsLoading = true;

                        int sdkVersion = (int)Build.VERSION.SdkInt;
                        if (sdkVersion <= (int)BuildVersionCodes.O)
                        {
                            // The HUD is shown here only when AndHUD already holds a dialog that
                            // is not visible.
                            if (AndHUD.Shared.CurrentDialog != null && !AndHUD.Shared.CurrentDialog.IsShowing)
                            {
                                AndHUD.Shared.Show(this, string.Format(Android.App.Application.Context.GetString(Resource.String.LoadingText)), -1,
                                   MaskType.Black, TimeSpan.FromSeconds(30), null, true, null, null);
                            }

                            System.Threading.ThreadPool.QueueUserWorkItem(hd =>
                            {
                                HandleDelay();
                            });
                        }
                        else
                        {
                            AuthenticateUser();
                        }
                    }
                    else
                    {
                        // A stored DeviceId takes precedence as the registration id before
                        // authenticating.
                        if (!string.IsNullOrEmpty(deviceId))
                            DroidConstants.DeviceRegistrationID = deviceId;

                        AuthenticateUser();
                    }
                }
            }
            catch (MvxException ex)
            {
                AndHUD.Shared.Dismiss(this);
                AndHUD.Shared.ShowError(this, ex.Message, MaskType.Black);
                Common.ErrorLogger(ex, "LoginView_HandleLoginClick");
            }

        }

        /// <summary>
        /// Runs on a background task. With no DeviceId it marks push as unregistered, clears
        /// RegistrationID, then fetches the Firebase token on a further task and subscribes to the
        /// "news" topic. With a DeviceId it marks push as registered and reuses that id.
        /// </summary>
        private void RegisterWithFCM()
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    var prefAppData = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
                    if (string.IsNullOrEmpty(deviceId))
                    {
                        var editor = prefAppData.Edit();
                        editor.PutBoolean("IsPushRegistered", false);
                        editor.Commit();
                        MyFirebaseMessagingService.RegistrationID = string.Empty;
                        Task.Run(() =>
                        {
                            FirebaseInstanceId firebaseInstanceId = FirebaseInstanceId.Instance;
                            MyFirebaseMessagingService.RegistrationID = FirebaseInstanceId.Instance.Token;
                            System.Console.WriteLine("FirebaseInstanceId.Instance.Token : " + FirebaseInstanceId.Instance.Token);
                            System.Console.WriteLine("MyFirebaseMessagingService.RegistrationID  : " + MyFirebaseMessagingService.RegistrationID);
                            FirebaseMessaging.Instance.SubscribeToTopic("news");
                        });
                        System.Console.WriteLine("RegisterWithGCM > no deviceId");
                    }
                    else
                    {
                        var editor = prefAppData.Edit();
                        editor.PutBoolean("IsPushRegistered", true);
                        editor.Commit();
                        DroidConstants.DeviceRegistrationID = deviceId;
                        System.Console.WriteLine("RegisterWithGCM > deviceId : " + deviceId);
                    }
                });
            }
            catch (System.Exception ex)
            { }
        }

        /// <summary>
        /// Busy-polls the IsPushRegistered preference for up to 30 seconds from the start of the
        /// call. It authenticates as soon as the flag is true; on timeout it stops loading, shows
        /// the connection error and sets Common.dialogForKindleDevice. An exception inside an
        /// iteration is logged and polling continues.
        /// </summary>
        private void HandleDelay()
        {
            var timeStarted = DateTime.UtcNow;
            var prefAppData = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
            while (true)
            {
                try
                {
                    System.Console.WriteLine("in HandleDelay() > while (true)");
                    // The timeout is checked before the flag, so a registration that lands after
                    // the 30 seconds is never used.
                    var toRun = (DateTime.UtcNow - timeStarted < TimeSpan.FromSeconds(30));
                    var IsPushRegistered = prefAppData.GetBoolean("IsPushRegistered", false);
                    System.Console.WriteLine("in HandleDelay() > toRun : " + (DateTime.UtcNow - timeStarted < TimeSpan.FromSeconds(30)) + " - " + toRun);
                    if (!toRun)
                    {
                        ViewModel.IsLoading = false;
                        AndHUD.Shared.Dismiss(this);
                        System.Console.WriteLine("in HandleDelay() > !toRun");
                        // Dialogs must be created on the UI thread, and this loop runs on a pool
                        // thread.
                        RunOnUiThread(() => { ShowErrorMessage(string.Format(GetString(Resource.String.UrlNotFoundTitle)), string.Format(GetString(Resource.String.UrlNotFoundMessage))); });
                        Common.dialogForKindleDevice = true;
                        break;
                    }
                    else if (IsPushRegistered)
                    {
                        System.Console.WriteLine("in HandleDelay() > IsPushRegistered");
                        AuthenticateUser();
                        break;
                    }
                }
                catch (System.Exception ex)
                {
                    Common.ErrorLogger(ex, "LoginView_HandleDelay");
                }
            }
        }

        /// <summary>
        /// Re-reads DeviceId from preferences into a local variable, because OnCreate may have
        /// cleared the field's copy. If both it and the FCM id are empty, the token is fetched, and
        /// the result goes into the credential before AuthenticateCommand runs.
        /// </summary>
        private void AuthenticateUser()
        {
            string strRegisterID = MyFirebaseMessagingService.RegistrationID;
            System.Console.WriteLine("FCMRegId : " + strRegisterID);
            
            var prefAppData = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
            string deviceId = prefAppData.GetString("DeviceId", string.Empty);

            if (string.IsNullOrEmpty(deviceId) && string.IsNullOrEmpty(strRegisterID))
            {
                FirebaseInstanceId firebaseInstanceId = FirebaseInstanceId.Instance;
                MyFirebaseMessagingService.RegistrationID = strRegisterID = FirebaseInstanceId.Instance.Token;
            }

            // The push identifier falls back to the stored DeviceId only when the FCM id, or the
            // token fetched just above, is empty.
            ViewModel.CurrentUserCredential.PushIdentifier = string.IsNullOrEmpty(strRegisterID) ? prefAppData.GetString("DeviceId", string.Empty) : strRegisterID;
            // The save-password choice travels with the credential into the authenticate command.
            ViewModel.CurrentUserCredential.IsSavePassword = savePassword.Checked;
            ViewModel.AuthenticateCommand.Execute(null);
        }

        /// <summary>
        /// Like AuthenticateUser but without the token fetch: it uses RegistrationID if set,
        /// otherwise the stored DeviceId, which may itself be empty.
        /// </summary>
        private void AuthenticateUserFCM()
        {
            var prefAppData = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
            ViewModel.CurrentUserCredential.PushIdentifier = string.IsNullOrEmpty(MyFirebaseMessagingService.RegistrationID) ? prefAppData.GetString("DeviceId", string.Empty) : MyFirebaseMessagingService.RegistrationID;
            ViewModel.CurrentUserCredential.IsSavePassword = savePassword.Checked;
            ViewModel.AuthenticateCommand.Execute(null);
        }

        #endregion
        /// <summary>
        /// Back does not close the login screen; the whole task moves to the background and the
        /// activity stays alive.
        /// </summary>
        public override void OnBackPressed()
        {
            this.MoveTaskToBack(true);
        }

        /// <summary>
        /// Checks Google Play services and records the outcome in IsPushRegistered, the flag that
        /// HandleDelay polls. If the error cannot be fixed by the user, the activity is finished,
        /// but the flag is still set to false and false is returned.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            var prefAppData = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
            if (resultCode != ConnectionResult.Success)
            {
                if (!GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Finish();
                }
                var editor = prefAppData.Edit();
                editor.PutBoolean("IsPushRegistered", false);
                editor.Commit();
                return false;
            }
            else
            {
                var editor = prefAppData.Edit();
                editor.PutBoolean("IsPushRegistered", true);
                editor.Commit();
                return true;
            }
        }

        /// <summary>
        /// Notification channels exist only from API level 26, so on older versions this returns at
        /// once. The channel id must match the CHANNEL_ID used in NotifyNotification, or
        /// notifications on newer versions have no channel to post to. Any exception is swallowed.
        /// </summary>
        public void CreateNotificationChannel()
        {
            string CHANNEL_ID = "garveno.brirenex.notification";
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                return;
            }

            try
            {
                string name = "BRIRENEX_Notifications";
                string description = "";
                
            NotificationChannel notificationChannel = new NotificationChannel(CHANNEL_ID, "New Tasks!", NotificationImportance.Default)
                {
                    Description = "BRIRENEX Tasks appear in this channel"
                };

            NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);

            notificationManager.CreateNotificationChannel(notificationChannel);
            }
            catch(System.Exception ex)
            {

            }
            

            
        }

        /// <summary>
        /// Increments the shared counter and posts a notification whose intent opens
        /// NotificationView, carrying the extra that OnNewIntent checks. The id passed to Notify is
        /// always 1, so a new notification replaces the previous one instead of stacking. For
        /// example, three arrivals without a tap leave one notification numbered 3.
        /// </summary>
        private void NotifyNotification(string title, string message)
        {
            string CHANNEL_ID = "garveno.brirenex.notification";
            DroidConstants.NotifyCounter++;
            var notifyManager = GetSystemService(NotificationService) as NotificationManager;


            Random rnd = new Random();
            int uniqueNotificationNumber = rnd.Next(1, 100);
            uniqueNotificationNumber = 1;
            Intent notificationIntent = new Intent(this, typeof(NotificationView));
            notificationIntent.PutExtra("BrirenexNotification", true);

            notificationIntent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            // Request code 0 with OneShot means the pending intent can be sent only once.
            var pendingIntent = PendingIntent.GetActivity(this, 0, notificationIntent, PendingIntentFlags.OneShot | PendingIntentFlags.Mutable);
            
            int sdkVersion = (int)Build.VERSION.SdkInt;
            // Before Honeycomb the legacy Notification API is used; from the second unread message
            // on it shows a generic text and the count.
            if (sdkVersion < (int)BuildVersionCodes.Honeycomb)
            {
                Notification notification = new Notification(Resource.Drawable.icon, title);
                notification.Flags = NotificationFlags.AutoCancel;
                notification.Defaults = NotificationDefaults.Sound;
                if (DroidConstants.NotifyCounter > 1)
                {
                    message = "You've received new messages.";
                    notification.Number = DroidConstants.NotifyCounter;
                }

                notification.SetLatestEventInfo(this, title, message,
                PendingIntent.GetActivity(this, 0, notificationIntent, PendingIntentFlags.OneShot | PendingIntentFlags.Mutable));
                notifyManager.Notify(uniqueNotificationNumber, notification);
            }
            else
            {
                if (sdkVersion >= (int)BuildVersionCodes.O)
                {
                    Bitmap largeIcon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.ic_launcher);
                    // From API level 26 the builder needs the channel id. The later
                    // SetContentTitle(title) overrides the placeholder title, and the counter is
                    // shown through SetNumber.
                    var notification = new AndroidX.Core.App.NotificationCompat.Builder(this, CHANNEL_ID)
                   .SetContentIntent(pendingIntent)
                   .SetContentTitle("Default notification")
                   .SetColor((int)Color.Orange)
                   .SetSmallIcon(Resource.Drawable.ic_notification)
                   .SetTicker(message)
                   .SetAutoCancel(true)
                   .SetContentTitle(title)
                   .SetNumber(DroidConstants.NotifyCounter)
                   .SetDefaults(NotificationCompat.DefaultAll)
                   .SetLargeIcon(largeIcon)
                   .SetChannelId(CHANNEL_ID)
                   .SetPriority(NotificationCompat.PriorityDefault)
                   .SetContentText(message)
                   .Build();
                
                    if (DroidConstants.NotifyCounter > 1)
                    {
                        message = "You've received new messages.";
                    }

                    notifyManager.Notify(uniqueNotificationNumber, notification);
                }
                else
                {
                    // Between Honeycomb and API level 26 the builder is used without a channel and
                    // with the app icon as its small icon.
                    var notification = new AndroidX.Core.App.NotificationCompat.Builder(this)
                    .SetContentIntent(pendingIntent)
                    .SetContentTitle("Default notification")
                    .SetSmallIcon(Resource.Drawable.icon)
                    .SetTicker(message)
                    .SetAutoCancel(true)
                    .SetContentTitle(title)
                    .SetNumber(DroidConstants.NotifyCounter)
                    .SetDefaults(NotificationCompat.DefaultAll)
                    .SetContentText(message)
                    .Build();
                    notifyManager.Notify(uniqueNotificationNumber, notification);
                }
            }
        }
    }
}
