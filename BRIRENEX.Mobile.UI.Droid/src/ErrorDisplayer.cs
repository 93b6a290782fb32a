/*
 * Listens for error reports from the IErrorSource resolved from the IoC container and shows each
 * one over the current top activity. When a report's text contains '$', it appears as a custom
 * toast showing the title and the text before the first '$'. Any other report opens an alert
 * dialog whose title and text are translated for the device language. The exact connection-failure
 * message first clears the main view's detail. Code 409 then publishes a CollectionChangedMessage
 * carrying the sender. Each ShowError call replaces _applicationContext with the top activity.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Java.Util;
using System.Globalization;
using BRIRENEX.Mobile.Core;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.Models;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using BRIRENEX.Mobile.UI.Droid.Views;


namespace BRIRENEX.Mobile.UI.Droid
{
    public class ErrorDisplayer
    {
        private Context _applicationContext;

        /// <summary>
        /// Reports raised before an instance is constructed are not shown, because the handler is
        /// only attached here.
        /// </summary>
        public ErrorDisplayer(Context applicationContext)
        {
            _applicationContext = applicationContext;
            IErrorSource errorReporter = Mvx.IoCProvider.Resolve<IErrorSource>();
            errorReporter.ErrorReported += (sender, args) =>
            {
                // The comparison ignores case, and after the detail view is cleared the message
                // still goes on to be displayed.
                if (string.Equals(args.Message, "Service Error: The connection to service failed", StringComparison.OrdinalIgnoreCase))
                {
                    if (MainView.MainViewStatic != null)
                    {
                        MainView.MainViewStatic.DetailView(null);
                    }
                }
                // The Title, Text and Code used below all come from this wrapper built from the
                // raw report string.
                Message message = new Message(args.Message);
                if (message.Text.Contains("$"))
                {
                    // Split always returns at least one element. For example, Title "Info" with
                    // Text "Saved$x" produces the toast "Info Saved".
                    ShowError(message.Title + " " + message.Text.Split('$').FirstOrDefault());
                }
                else
                {
                    ShowError(message);
                }
                // This check runs after whichever display path was taken.
                if (message.Code == 409)
                {
                    var updateMessage = new CollectionChangedMessage(sender);
                    Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(updateMessage);
                }
            };
        }

        /// <summary>
        /// Inflates CustomToastView through the top activity's binding context, puts the text in
        /// txtMsg, and shows it as a short toast centred vertically.
        /// </summary>
        private void ShowError(string message)
        {
            IMvxAndroidCurrentTopActivity currentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            _applicationContext = currentTopActivity.Activity;
            IMvxBindingContextOwner bindingContextOwner = (currentTopActivity.Activity as IMvxBindingContextOwner);
            View? view = bindingContextOwner.BindingInflate(Resource.Layout.CustomToastView, null);
            TextView? textView = view.FindViewById<TextView>(Resource.Id.txtMsg);
            textView.Text = message;
            Toast? toast = new Toast(_applicationContext);
            toast.SetGravity(GravityFlags.CenterVertical, 0, 0);
            toast.Duration = ToastLength.Short;
            toast.View = view;
            toast.Show();
        }

        private void ShowError(Message message)
        {
            IMvxAndroidCurrentTopActivity currentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            _applicationContext = currentTopActivity.Activity;
            IMvxBindingContextOwner bindingContextOwner = (currentTopActivity.Activity as IMvxBindingContextOwner);
            AlertDialog.Builder dialog = new AlertDialog.Builder(_applicationContext);
            // The display language is named in its own language, and the switch maps that name to
            // a culture code. For example, "français" becomes "fr", and any unlisted name falls
            // back to "en".
            var language = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default);
            var displayName = Java.Util.Locale.Default.GetDisplayName(Java.Util.Locale.Default);

            switch (language)
            {
                case "English":
                    language = "en";
                    break;
                case "Deutsch":
                    language = "de";
                    break;
                case "español":
                    language = "es";
                    break;
                case "français":
                    language = "fr";
                    break;
                case "italiano":
                    language = "it";
                    break;
                case "português":
                    // Only this exact display name selects "pt-BR"; every other Portuguese locale
                    // becomes "pt".
                    if (displayName == "português (Brasil)")
                        language = "pt-BR";
                    else
                        language = "pt";
                    break;
                case "中文":
                    language = "zh";
                    break;
                default:
                    language = "en";
                    break;
            }
            var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(language);
            // Title and text are both passed through the shared TranslationManager for the chosen
            // culture.
            dialog.SetTitle(BaseViewModel<object>.TranslationManager.Translate(message.Title, cultureInfo));
            dialog.SetMessage(BaseViewModel<object>.TranslationManager.Translate(message.Text, cultureInfo));
            dialog.SetPositiveButton(Resource.String.Ok, (s, e) => { });
            dialog.Show();
        }
    }
}
