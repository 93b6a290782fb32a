/*
 * Lets a user send feedback by mail from a spinner-driven screen. The activity swaps a fragment
 * into its container based on the spinner position, and every fragment shares the activity's view
 * model. Position 4 instead records a rate-now status, opens a store page and sets a flag, so that
 * OnResume can restore the general fragment. OnCreate copies the user name into a static field
 * that fragments read in their field initializers, so it must run before any fragment is built.
 * The compliment and general fragments translate their labels, check the text, build a send intent
 * and report an analytics event; the compliment fragment can also attach a gallery image.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BRIRENEX.Mobile.Core;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using BRIRENEX.Mobile.UI.Droid.Views;

namespace BRIRENEX.Mobile.UI.Droid
{
    /// <summary>
    /// Declaring orientation and screen-size changes makes Android deliver rotations to the running
    /// activity instead of recreating it. The spinner, the flag and the current fragment therefore
    /// stay in place across rotation.
    /// </summary>
    [Activity(Label = "FeedbackView", MainLauncher = false, NoHistory = false, Theme = "@style/Theme.AppCompat.Light.DarkActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation
                  | Android.Content.PM.ConfigChanges.ScreenSize, Icon = "@drawable/icon")]
    
    public class FeedbackView : BaseFeedbackView
    {
        /// <summary>
        /// Holds the most recent fragment transaction. Each branch begins a fresh one before using
        /// it, so a stale value is never committed twice.
        /// </summary>
        AndroidX.Fragment.App.FragmentTransaction ft;
        /// <summary>
        /// Static so that fragment field initializers can copy it. It is written in OnCreate before
        /// the spinner can produce any fragment.
        /// </summary>
        public static string username;
        public static string spinnername;
        public FeedbackTypeEnum FeedbackType;

        /// <summary>
        /// Static and reassigned from the event sender in the selection handler. OnResume uses it
        /// to reset the position.
        /// </summary>
        public static Spinner spinner;
        /// <summary>
        /// Set only by the rate entry and cleared by the next OnResume that sees it. This makes the
        /// general fragment come back once after the user returns from the store page.
        /// </summary>
        public bool callRateApp = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The layout must be set before FindViewById, and it must contain both the spinner and
            // the fragment container that the transactions replace.
            SetContentView(Resource.Layout.FeedbackView);
            // This runs before any fragment is constructed, because each fragment copies this
            // static value when its fields initialise.
            username = ViewModel.CurrentUserCredential.Username;
            spinnername = ViewModel.FeedbackTypeList.ToString();
            // Phones are locked to portrait; tablets keep whatever orientation the device has.
            if (!Common.IsTablet(this))
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }
            SupportActionBar.Title = string.Format(GetString(Resource.String.txt_title_feedback));
            SupportActionBar.SetIcon(Resource.Drawable.ic_menu_Feedback);
            SupportActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#f78a15")));
            spinner = FindViewById<Spinner>(Resource.Id.spinner);
            // Every selection, including the rate entry, goes through this one handler.
            spinner.ItemSelected += spinner_ItemSelected;
            Android.Widget.ArrayAdapter adapter = Android.Widget.ArrayAdapter.CreateFromResource(
                this, Resource.Array.options, Android.Resource.Layout.SimpleSpinnerItem);

            // This sets the standard drop-down row layout on the adapter built from the options
            // array.
            adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
        }
        protected override void OnResume()
        {
            base.OnResume();
            // The feedback list menu is refreshed on every resume, not only after a return from
            // the store page.
            ViewModel.UpdatefeedbackListMenu();
            // After the rate entry, the container still holds whichever fragment was shown before
            // it. This block puts the general fragment back and wires it to the same view model.
            if (callRateApp)
            {
                FeedbackGeneralFragment feedbackGeneralFragment = new FeedbackGeneralFragment();
                feedbackGeneralFragment.ViewModel = ViewModel;
                ft = this.SupportFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.fragment, feedbackGeneralFragment);
                ft.Commit();
                // Moving the selection off position 4 matters because a spinner reports only
                // changes of selection. Without it, picking the rate entry again would raise no
                // event.
                spinner.SetSelection(0);
                callRateApp = false;
            }
        }
        
        void spinner_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            spinner = (Spinner)sender;
            // The case numbers follow the order of the entries in the options array resource.
            // Reordering that array changes which fragment each entry opens.
            switch (e.Position)
            {
                case 0:
                    FeedbackGeneralFragment feedbackGeneralFragment = new FeedbackGeneralFragment();
                    // The view model is assigned before the commit, so the fragment has it when
                    // its view is created and bound.
                    feedbackGeneralFragment.ViewModel = ViewModel;
                    ft = this.SupportFragmentManager.BeginTransaction();
                    ft.Replace(Resource.Id.fragment, feedbackGeneralFragment);
                    // This pops the top back-stack entry, if there is one; none of the
                    // transactions in this handler add themselves to the back stack.
                    this.SupportFragmentManager.PopBackStack();
                    ft.Commit();
                    break;
                case 1:
                    FeedbackProblemFragment feedbackProblemFragment = new FeedbackProblemFragment();
                    feedbackProblemFragment.ViewModel = ViewModel;
                    ft = this.SupportFragmentManager.BeginTransaction();
                    ft.Replace(Resource.Id.fragment, feedbackProblemFragment);
                    ft.Commit();
                    this.SupportFragmentManager.PopBackStack();
                    break;
                case 2:
                    FeedbackSuggestionFragment feedbackSuggestionFragment = new FeedbackSuggestionFragment();
                    feedbackSuggestionFragment.ViewModel = ViewModel;
                    ft = this.SupportFragmentManager.BeginTransaction();
                    ft.Replace(Resource.Id.fragment, feedbackSuggestionFragment);
                    this.SupportFragmentManager.PopBackStack();
                    ft.Commit();
                    break;
                case 3:
                    FeedbackComplimentFragment feedbackComplimentFragment = new FeedbackComplimentFragment();
                    feedbackComplimentFragment.ViewModel = ViewModel;
                    ft = this.SupportFragmentManager.BeginTransaction();
                    ft.Replace(Resource.Id.fragment, feedbackComplimentFragment);
                    ft.Commit();
                    break;
                // The flag is set before the browser opens, so the OnResume that follows the
                // return sees it.
                case 4:
                    callRateApp = true;
                    // The rate-now status goes through the view model's command, via the
                    // null-checked helper below.
                    SetAppRateStatus(AppRateStausEnum.RateNow);
                    {
                        // Opens the store page through the MvvmCross web browser plugin. This
                        // activity is paused meanwhile, and coming back triggers OnResume.
                        IMvxWebBrowserTask task = new MvvmCross.Plugin.WebBrowser.Platforms.Android.MvxWebBrowserTask();
                        task.ShowWebPage("https://play.google.com/store/apps/details?id=garveno.brirenex.notification&hl=en");
                    }
                    break;
            }
        }

        /// <summary>
        /// When there is no view model, nothing is recorded and no error is raised.
        /// </summary>
        public void SetAppRateStatus(AppRateStausEnum enumAppRateStausEnum)
        {
            if (ViewModel != null)
            {
                ViewModel.AppRateCommand.Execute(enumAppRateStausEnum);
            }
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {

            // Shows the back-arrow drawable as the up indicator; its press arrives in
            // OnOptionsItemSelected as the Home id.
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back);
            return base.OnCreateOptionsMenu(menu);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            // The up arrow finishes the activity instead of navigating to a parent, and the base
            // handler still receives the item afterwards.
            if (id == Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
            // Finish runs after the base back handling, so the activity closes even when the base
            // call only popped a fragment.
            Finish();
        }
    }
    public class FeedbackComplimentFragment : MvxFragment
    {
        /// <summary>
        /// The request code ties the gallery result back to this fragment's OnActivityResult.
        /// </summary>
        static readonly int PICK_FROM_GALLERY = 999;
        /// <summary>
        /// Mirrors the screenshot checkbox. An image is attached only when this is true and
        /// selectedImage is non-null.
        /// </summary>
        public bool AttachedScreenshot = true;
        /// <summary>
        /// Copied once when the fragment is created. A later change to the static field does not
        /// reach an existing instance.
        /// </summary>
        public string username = FeedbackView.username;
        public string path;
        public ImageView _imageView;
        Android.App.AlertDialog.Builder builder;
        public EditText edittext;
        public CheckBox checkboxpic;
        /// <summary>
        /// The filesystem path of the picked image, read from the media store's _data column.
        /// </summary>
        string imgPath;
        /// <summary>
        /// The cache-directory path where ResizeImage writes the downscaled copy.
        /// </summary>
        string imgPathTarget;

        /// <summary>
        /// Captured when the fragment is constructed. The mail body reports this zone even if the
        /// device zone changes later.
        /// </summary>
        Java.Util.TimeZone tz = Java.Util.TimeZone.Default;
        /// <summary>
        /// The content URI of the picked gallery image; null means no image is chosen or the last
        /// pick ran out of memory.
        /// </summary>
        public Android.Net.Uri selectedImage;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A retained instance keeps its fields, including the picked image and the checkbox
            // state flag, when the activity is recreated.
            RetainInstance = true;
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {

            base.OnCreateView(inflater, container, savedInstanceState);

            // BindingInflate inflates through MvvmCross so that bindings in the layout attach to
            // this fragment's view model.
            var view = this.BindingInflate(Resource.Layout.feedbackcompliment, null);

            edittext = view.FindViewById<EditText>(Resource.Id.edtTxt_compliment);

            // The display language is the locale's language name in that language itself, which is
            // what the switch below matches.
            var selectedLanguage = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default);
            var displayName = Java.Util.Locale.Default.GetDisplayName(Java.Util.Locale.Default);

            var culturecode = "en";

            // A Brazilian locale gives display language "português" and display name "português
            // (Brasil)", which maps to pt-BR. Portuguese from Portugal maps to pt, and any
            // language not listed falls back to en.
            switch (selectedLanguage)
            {
                case "English": culturecode = "en"; break;
                case "Deutsch": culturecode = "de"; break;
                case "español": culturecode = "es"; break;
                case "français": culturecode = "fr"; break;
                case "italiano": culturecode = "it"; break;
                case "português":
                    if (displayName == "português (Brasil)")
                    { culturecode = "pt-BR"; } else { culturecode = "pt"; }; break;
                case "中文": culturecode = "zh"; break;
                default: culturecode = "en"; break;
            }
            // GetCultureInfo throws on unknown names, but every code reaching it here is one of
            // the fixed literals above.
            var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(culturecode);

            TextView txt_title = view.FindViewById<TextView>(Resource.Id.txv_title);
            TextView txt_title2 = view.FindViewById<TextView>(Resource.Id.txv_title2);
            TextView txt_title3 = view.FindViewById<TextView>(Resource.Id.txv_title3);

            edittext.Hint = BaseViewModel<object>.TranslationManager.Translate("Tell us what you think here", cultureInfo);
            txt_title.Text = BaseViewModel<object>.TranslationManager.Translate("Want to tell us something you like about the app?", cultureInfo);
            txt_title2.Text = BaseViewModel<object>.TranslationManager.Translate("Let us know below.", cultureInfo);
            txt_title3.Text = BaseViewModel<object>.TranslationManager.Translate("Include screenshot to help illustrate your comment?", cultureInfo);

            _imageView = view.FindViewById<ImageView>(Resource.Id.imageView);
            // Tapping the preview opens the gallery picker, and its result comes back through
            // OnActivityResult with PICK_FROM_GALLERY.
            _imageView.Click += delegate
            {
                var imageIntent = new Android.Content.Intent(Android.Content.Intent.ActionPick, Android.Provider.MediaStore.Images.Media.ExternalContentUri);
                StartActivityForResult(imageIntent, PICK_FROM_GALLERY);
            };

            checkboxpic = view.FindViewById<CheckBox>(Resource.Id.chb_screenShot);
            // Keeps AttachedScreenshot equal to the checkbox after each tap.
            checkboxpic.Click += delegate
            {
                if (checkboxpic.Checked)
                {
                    AttachedScreenshot = true;
                }
                else
                {
                    AttachedScreenshot = false;
                }
            };

            var datetime = System.DateTime.Now.ToLocalTime();
            if (System.DateTime.Now.IsDaylightSavingTime()) {
                datetime = datetime.AddHours(1);
            }
            var datetimefinal = string.Format("Date & Time: {0}", datetime);

            Button btnSendEmail = view.FindViewById<Button>(Resource.Id.btn_submit);
            // Text that is empty or only whitespace shows a translated error on the field and
            // sends nothing. Other checks follow below.
            btnSendEmail.Click += delegate
            {
                #region  
                if (string.IsNullOrWhiteSpace(edittext.Text))
                {
                    edittext.Error = BaseViewModel<object>.TranslationManager.Translate("Please enter description", cultureInfo);
                    return;
                }
                // The box is ticked but no image was picked, so the user confirms before sending.
                // Yes sends without an attachment, and No only closes the dialog.
                if (selectedImage == null && checkboxpic.Checked)
                {
                    builder = new Android.App.AlertDialog.Builder(this.Context);
                    builder.SetTitle(BaseViewModel<object>.TranslationManager.Translate(FeedbackLabels.NoImageCaption, cultureInfo));
                    builder.SetMessage(BaseViewModel<object>.TranslationManager.Translate(FeedbackLabels.FeedbackMailWithoutImageConfirmMsg, cultureInfo));
                    builder.SetPositiveButton(Android.Resource.String.Yes, delegate
                    {
                        SendEmail();
                    });
                    builder.SetNegativeButton(Android.Resource.String.No, delegate
                    {
                        return;
                    });
                    builder.Create().Show();
                }
                else
                {
                    SendEmail();
                }
                #endregion
            };
            return view;
        }
        /// <summary>
        /// Returns at once when the target already exists or the source is missing. A cached copy
        /// from an earlier pick with the same file name is reused, not rewritten.
        /// </summary>
        public void ResizeImage(string imgPath, string imgPathTarget, float maxWidth, float maxHeight)
        {
            if (!File.Exists(imgPathTarget) && File.Exists(imgPath))
            {
                var options = new BitmapFactory.Options
                {
                    InJustDecodeBounds = false,
                    InPurgeable = true
                };

                using (Bitmap originalImage = BitmapFactory.DecodeFile(imgPath, options))
                {
                    if (originalImage != null)
                    {
                        // The scale is the smaller of the two axis ratios, which keeps the aspect
                        // ratio inside the box. Small images give a ratio above 1.
                        var ratio = Math.Min(maxWidth / originalImage.GetBitmapInfo().Width, maxHeight / originalImage.GetBitmapInfo().Height);
                        var directory = System.IO.Path.GetDirectoryName(imgPathTarget);

                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }

                        // Images at more than 0.9 of the box are left untouched. Example: 800x1400
                        // gives a ratio of about 0.9, so no copy is written, while 1000x1800 gives
                        // 0.71 and is rescaled.
                        if (ratio <= .9)
                        {
                            // Both the dimensions and the product are cast to int, so the scaled
                            // sizes are truncated rather than rounded.
                            var width = (int)(ratio * (int)originalImage.GetBitmapInfo().Width);
                            var height = (int)(ratio * (int)originalImage.GetBitmapInfo().Height);

                            using (Bitmap newSizeImage = Bitmap.CreateScaledBitmap(originalImage, width, height, true))
                            {
                                using (Stream outStream = File.Create(imgPathTarget))
                                {
                                    // The extension check ignores case. Any target not ending in
                                    // "png" is written as JPEG at quality 95.
                                    if (imgPathTarget.ToLower().EndsWith("png"))
                                    {
                                        newSizeImage.Compress(Bitmap.CompressFormat.Png, 100, outStream);
                                    }
                                    else
                                    {
                                        newSizeImage.Compress(Bitmap.CompressFormat.Jpeg, 95, outStream);
                                    }
                                }

                                // Recycle releases the bitmap's native pixel memory at once,
                                // rather than waiting for the garbage collector.
                                newSizeImage.Recycle();
                            }
                        }

                        originalImage.Recycle();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a send intent with a fixed recipient and a subject naming the Compliment type.
        /// The body carries the type, the user name, the current time, the time zone and the
        /// entered text.
        /// </summary>
        public void SendEmail() {
            var email = new Android.Content.Intent(Android.Content.Intent.ActionSend);
            email.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { "servicedesk@garveno.com" });
            email.PutExtra(Android.Content.Intent.ExtraSubject, string.Format("BRIRENEX Mobile App feedback: {0}", FeedbackTypeEnum.Compliment.ToString()));
            StringBuilder messageText = new StringBuilder();
            messageText.Append(string.Format("BRIRENEX Tasks in-app feedback \nType: {0} \nCreated by: {1} \nCreated: {2}", FeedbackTypeEnum.Compliment.ToString(), username, DateTime.Now));
            // The time zone appears twice: first its short standard-time name, then its full
            // display name on the next line.
            messageText.Append("\n\nTime Zone: " + tz.GetDisplayName(false, Java.Util.TimeZoneStyle.Short) + "\n" + tz.DisplayName);
            messageText.Append(string.Format("\n\nDescription:\n{0}", edittext.Text.ToString()));
            email.PutExtra(Android.Content.Intent.ExtraText, messageText.ToString());
            // The attachment is the gallery URI itself; the resized cache copy is not referenced
            // here.
            if(AttachedScreenshot && selectedImage != null)
                email.PutExtra(Android.Content.Intent.ExtraStream, selectedImage);
            // The rfc822 type narrows the chooser to apps that handle mail messages.
            email.SetType("message/rfc822");
            // StartActivity returns at once, so the analytics event below is recorded whether or
            // not the user actually sends the mail.
            StartActivity(email);

            string eventName = "Feedback mail send";
            // Three attributes are sent: user name joined with the feedback type, user name alone,
            // and the platform.
            var att = new Dictionary<string, string>();
            att.Add("User Name - Feedback Type", username+" - "+FeedbackTypeEnum.Compliment.ToString());
            att.Add("User Name", username);
            att.Add("Platform", Platform.Droid.ToString());

            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, att);
        }
        public override void OnActivityResult(int requestCode, int resultCode, Android.Content.Intent data)
        {

            base.OnActivityResult(requestCode, resultCode, data);

            // Declared outside the try so the finally block can close it on every path.
            Android.Database.ICursor cursor = null;
            try
            {

            // Only gallery results carrying data are handled; any other request code or a null
            // intent leaves all state unchanged.
            if (requestCode == PICK_FROM_GALLERY && data != null)
            {
                selectedImage = data.Data;
                // The media store's _data column holds the image's filesystem path, which
                // ResizeImage needs for File and BitmapFactory.
                string[] filePathColumn = { "_data" };
                cursor = Activity.ContentResolver.Query(selectedImage, filePathColumn, null, null, null);
                cursor.MoveToFirst();
                int columnIndex = cursor.GetColumnIndex(filePathColumn[0]);
                imgPath = cursor.GetString(columnIndex);
                // The copy keeps the source file name under the cache directory. Two picks with
                // the same name map to the same target.
                imgPathTarget = System.IO.Path.Combine(Activity.CacheDir.AbsolutePath, System.IO.Path.GetFileName(imgPath));
                // 720 by 1280 is the bounding box. Example: a 1440x2560 photo gives a ratio of
                // min(720/1440, 1280/2560) = 0.5, so its copy in the app's cache is 720x1280.
                ResizeImage(imgPath, imgPathTarget, 720, 1280);
                // The preview shows the original URI, not the resized copy.
                _imageView.SetImageURI(selectedImage);
                    if (selectedImage != null)
                    {
                        // A successful pick ticks the box and turns attachment on, even if the
                        // user had unticked it earlier.
                        checkboxpic.Checked = true;
                        AttachedScreenshot =true;
                    }
            }

            }
            catch (Java.Lang.OutOfMemoryError)
            {
                // Decoding a very large image can exhaust memory. Clearing the selection ensures
                // the mail goes out without that image.
                selectedImage = null;
                Toast.MakeText(this.Context, "Image size is too large to attached", ToastLength.Long).Show();
            }
            catch (Exception ex)
            {
                // Other failures are logged, and any URI already stored in selectedImage stays
                // set.
                Common.ErrorLogger(ex, "FeedbackCompliment OnActivityResult");
            }
            finally
            {
                cursor?.Close();
            }
            }
    }


    /// <summary>
    /// Same locale-driven translation and mail flow as the compliment fragment, with General as the
    /// type and no image or checkbox.
    /// </summary>
    public class FeedbackGeneralFragment : MvxFragment
    {
        public string username = FeedbackView.username;
        public string path;

        Java.Util.TimeZone tz = Java.Util.TimeZone.Default;

        public Android.Net.Uri ImageUri;
        public ImageView _imageView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The instance is retained across activity recreation, like the compliment fragment.
            RetainInstance = true;
        }

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            
            var view = this.BindingInflate(Resource.Layout.feedbackgeneral, null);

            TextView txt_title = view.FindViewById<TextView>(Resource.Id.txv_title);
            TextView txt_title2 = view.FindViewById<TextView>(Resource.Id.txv_title2);
            EditText edt_feedback = view.FindViewById<EditText>(Resource.Id.edtTxt_feedback);

            var selectedLanguage = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default);
            var displayName = Java.Util.Locale.Default.GetDisplayName(Java.Util.Locale.Default);

            var culturecode = "en";

            switch (selectedLanguage)
            {
                case "English": culturecode = "en"; break;
                case "Deutsch": culturecode = "de"; break;
                case "español": culturecode = "es"; break;
                case "français": culturecode = "fr"; break;
                case "italiano": culturecode = "it"; break;
                case "português":
                    if (displayName == "português (Brasil)")
                    { culturecode = "pt-BR"; } else { culturecode = "pt"; }; break;
                case "中文": culturecode = "zh"; break;
                default: culturecode = "en"; break;
            }
            var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(culturecode);

            txt_title.Text = BaseViewModel<object>.TranslationManager.Translate("Do you have general feedback about the BRIRENEX Tasks app or your experience using it?", cultureInfo);
            txt_title2.Text = BaseViewModel<object>.TranslationManager.Translate("Write it below.", cultureInfo);
            edt_feedback.Hint = BaseViewModel<object>.TranslationManager.Translate("Write your feedback here!", cultureInfo);

            // This looks up the same view as edt_feedback, so the hint and the validated text
            // belong to one field.
            var edittext = view.FindViewById<EditText>(Resource.Id.edtTxt_feedback);
            var datetime = System.DateTime.Now.ToLocalTime();
            if (System.DateTime.Now.IsDaylightSavingTime())
            {
                datetime = datetime.AddHours(1);
            }
            var datetimefinal = string.Format("Date & Time: {0}", datetime);

            Button btnSendEmail = view.FindViewById<Button>(Resource.Id.btn_submit);
            // Empty or whitespace text shows a translated error and stops. Otherwise the mail
            // intent starts, and the analytics event is tracked right after.
            btnSendEmail.Click += delegate
            {
                #region 
                if (string.IsNullOrWhiteSpace(edittext.Text))
                {

                    edittext.Error = BaseViewModel<object>.TranslationManager.Translate("Please enter description", cultureInfo);
                    return;
                }
                var email = new Android.Content.Intent(Android.Content.Intent.ActionSend);
                email.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { "servicedesk@garveno.com" });
                // The subject and body name the General type, which is what distinguishes these
                // mails from the compliment ones.
                email.PutExtra(Android.Content.Intent.ExtraSubject, string.Format("BRIRENEX Mobile App feedback: {0}", FeedbackTypeEnum.General.ToString()));
                StringBuilder messageText = new StringBuilder();
                messageText.Append(string.Format("BRIRENEX Tasks in-app feedback \nType: {0} \nCreated by: {1} \nCreated: {2}", FeedbackTypeEnum.General.ToString(), username, DateTime.Now));

                messageText.Append("\n\nTime Zone: " + tz.GetDisplayName(false, Java.Util.TimeZoneStyle.Short) + "\n" + tz.DisplayName);
                messageText.Append(string.Format("\n\nDescription:\n{0}", edittext.Text.ToString()));
                email.PutExtra(Android.Content.Intent.ExtraText, messageText.ToString());
                email.SetType("message/rfc822");
                StartActivity(email);
                #endregion 
                string eventName = "Feedback mail send";
                var att = new Dictionary<string, string>();
                att.Add("User Name - Feedback Type", username+" - "+FeedbackTypeEnum.General.ToString());
                att.Add("User Name", username);
                att.Add("Platform", Platform.Droid.ToString());

                Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, att);
            };
            return view;
        }
    }
}
