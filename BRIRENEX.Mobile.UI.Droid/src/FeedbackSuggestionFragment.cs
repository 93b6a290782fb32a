/*
 * Collects a written suggestion and an optional gallery image, then hands them to a mail app
 * through a send intent. OnCreateView inflates the layout, translates the labels for the device
 * language and wires the image, checkbox and send handlers. Tapping the image starts a gallery
 * pick whose result comes back to OnActivityResult, which stores the content URI, writes a
 * downscaled cache copy and ticks the screenshot checkbox. The send button checks the description,
 * asks for confirmation when the screenshot box is ticked but no image was picked, and then calls
 * SendEmail. SendEmail builds the body, attaches the picked URI if allowed, starts the mail
 * activity and logs an analytics event.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Java.Util;

using Microsoft.AppCenter.Analytics;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using BRIRENEX.Mobile.Core;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.UI.Droid.Utilities;

namespace BRIRENEX.Mobile.UI.Droid
{
	/// <summary>
	/// Suggestion screen. It works like the problem screen but has no system-data option, and only
	/// the time zone is added to the body.
	/// </summary>
	public class FeedbackSuggestionFragment : MvvmCross.Droid.Support.V4.MvxFragment
	{
		public string path;
		/// <summary>
		/// Same request code value as the problem screen. Each fragment only receives its own
		/// results.
		/// </summary>
		private static int PICK_FROM_GALLERY = 999;
		/// <summary>
		/// An instance field filled on each inflation, so the click handler and OnActivityResult
		/// always use the view from the latest OnCreateView.
		/// </summary>
		public ImageView _imageView;
		/// <summary>
		/// Changes only on a user click of the checkbox or after a successful pick, so the layout
		/// checkbox should start checked to match.
		/// </summary>
		public bool AttachedScreenshot = true;
		public string androidOS;
		/// <summary>
		/// Read once when the fragment is constructed. Later changes to FeedbackView.username do
		/// not reach this instance.
		/// </summary>
		public string username = FeedbackView.username;
		public string version;
		public int versionCode;
		AlertDialog.Builder builder;
		public EditText edittext;
		/// <summary>
		/// The default time zone is captured at construction, and a retained instance keeps that
		/// value.
		/// </summary>
		Java.Util.TimeZone tz = Java.Util.TimeZone.Default;
		public CheckBox checkboxpic;
		/// <summary>
		/// Stays null until a pick succeeds and is set back to null on an out-of-memory error. Both
		/// the no-image dialog and the attachment test depend on it.
		/// </summary>
		public Android.Net.Uri selectedImage;
		string imgPath;
		string imgPathTarget;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Keeps selectedImage and AttachedScreenshot across rotation. The views and their
			// handlers are rebuilt in OnCreateView.
			RetainInstance = true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			var v = this.BindingInflate(Resource.Layout.feedback_suggestion, null);
			edittext = v.FindViewById<EditText>(Resource.Id.edDesc);
			var askquestionmsg = v.FindViewById<TextView>(Resource.Id.txt_askquestionmsg);
			var askdescriptionmsg = v.FindViewById<TextView>(Resource.Id.txt_description);
			var screenshotmsg = v.FindViewById<TextView>(Resource.Id.txt_screenshotmsg);

			//getting current device language and its display name
			var languageCode = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default);
			// Includes the region, for example "português (Brasil)", and is used only to tell
			// pt-BR from pt.
			var displayName = Java.Util.Locale.Default.GetDisplayName(Java.Util.Locale.Default);

			// Same native-name mapping as the problem screen. Unlisted languages use English.
			switch (languageCode)
			{
				case "English":
					languageCode = "en";
					break;

				case "Deutsch":
					languageCode = "de";
					break;

				case "español":
					languageCode = "es";
					break;

				case "français":
					languageCode = "fr";
					break;

				case "italiano":
					languageCode = "it";
					break;

				case "português":
					// An exact string match, so any other Portuguese region gives plain "pt".
					if (displayName == "português (Brasil)")
						languageCode = "pt-BR";
					else
						languageCode = "pt";
					break;

				case "中文":
					languageCode = "zh";
					break;

				default:
					languageCode = "en";
					break;
			}
			var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(languageCode);

			edittext.Hint = BaseViewModel<object>.TranslationManager.Translate("Tell us your suggestion here", cultureInfo);
			askquestionmsg.Text = BaseViewModel<object>.TranslationManager.Translate("Do you have a suggestion for a feature or improvement that would make your BRIRENEX Tasks experience better?", cultureInfo);
			askdescriptionmsg.Text = BaseViewModel<object>.TranslationManager.Translate("Tell us below.", cultureInfo);
			screenshotmsg.Text = BaseViewModel<object>.TranslationManager.Translate("Include screenshot to help illustrate the suggestion?", cultureInfo);

			_imageView = v.FindViewById<ImageView>(Resource.Id.img_screenshot);
			_imageView.Click += (e, o) =>
			{
				Intent getImageFromGallery = new Intent(Intent.ActionPick, Android.Provider.MediaStore.Images.Media.ExternalContentUri);
				// Called on the fragment, so the result comes back to this fragment's
				// OnActivityResult with the same request code.
				StartActivityForResult(getImageFromGallery, PICK_FROM_GALLERY);
			};
			checkboxpic = v.FindViewById<CheckBox>(Resource.Id.checkbox_screenshot);
			checkboxpic.Click += (o, e) =>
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
			var cDT = System.DateTime.Now.ToLocalTime();
			// One hour is added during daylight saving time. The resulting string is not used
			// later in this method.
			if (System.DateTime.Now.IsDaylightSavingTime() == true)
			{
				cDT = cDT.AddHours(1);
			}
			String deteTime = string.Format("Date & Time: {0}", cDT);
			//send email
			var backCommand = v.FindViewById<Button>(Resource.Id.backcommand);
			backCommand.Click += delegate
			{
				// Text that is only whitespace counts as empty. The error is shown and nothing is
				// sent.
				if (String.IsNullOrWhiteSpace(edittext.Text))
				{
					edittext.Error = BaseViewModel<object>.TranslationManager.Translate("Please enter description", cultureInfo);
				}
				else if (selectedImage == null && checkboxpic.Checked == true)
				{
					// Yes sends the mail without an attachment. No only closes the dialog, so the
					// user can still pick an image.
					builder = new AlertDialog.Builder(Context);
					builder.SetTitle(BaseViewModel<object>.TranslationManager.Translate(FeedbackLabels.NoImageCaption, cultureInfo));
					builder.SetMessage(BaseViewModel<object>.TranslationManager.Translate(FeedbackLabels.FeedbackMailWithoutImageConfirmMsg, cultureInfo));
					builder.SetPositiveButton(Resource.String.android_generic_yes, (s, p) => {
						SendEmail();
					});
					builder.SetNegativeButton(Resource.String.android_generic_no, (s, t) => {
					});
					builder.Create().Show();

				}
				else
				{
					SendEmail();
				}
			};
			return v;
		}

		/// <summary>
		/// Same downscale into a cached copy as the problem screen: it fits within the maximum
		/// bounds and only runs when the ratio is 0.9 or less.
		/// </summary>
		public void ResizeImage(string imgPath, String imgPathTarget, float maxWidth, float maxHeight)

		{
			// Because an existing copy is skipped, a later pick of a file with the same name keeps
			// the older cached copy.
			if (!System.IO.File.Exists(imgPathTarget) && System.IO.File.Exists(imgPath))
			{
				// With InJustDecodeBounds false the whole bitmap is decoded. A very large image
				// can throw OutOfMemoryError, which OnActivityResult catches.
				var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = false, InPurgeable = true };

				using (var bmp = Android.Graphics.BitmapFactory.DecodeFile(imgPath, options))
				{
					if (bmp != null)
					{
						// For example, 3000x4000 gives min(720/3000 = 0.24, 1280/4000 = 0.32) =
						// 0.24, so the copy is 720x960.
						float ratio = System.Math.Min(maxWidth / bmp.GetBitmapInfo().Width, maxHeight / bmp.GetBitmapInfo().Height);

						var dir = System.IO.Path.GetDirectoryName(imgPathTarget);
						if (!System.IO.Directory.Exists(dir))
						{
							System.IO.Directory.CreateDirectory(dir);
						}

						// At the boundary, 800x1280 gives min(0.9, 1.0) = 0.9, which still shrinks
						// the image to 720x1152.
						if (ratio <= 0.9)
						{
							var width = (int)(ratio * bmp.GetBitmapInfo().Width);
							var height = (int)(ratio * bmp.GetBitmapInfo().Height);
							using (var resizedBmp = Android.Graphics.Bitmap.CreateScaledBitmap(bmp, width, height, true))
							{
								using (System.IO.Stream fs = System.IO.File.Create(imgPathTarget))
								{
									// The name is lowercased before the check, so a file ending in
									// ".PNG" is also written as PNG.
									if (imgPathTarget.ToLower().EndsWith("png"))
									{
										resizedBmp.Compress(Android.Graphics.Bitmap.CompressFormat.Png, 100, fs);
									}
									else
									{
										resizedBmp.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 95, fs);
									}
								}
								resizedBmp.Recycle();
							}
						}
						bmp.Recycle();
					}
				}
			}
		}

		/// <summary>
		/// There is no try/catch here, unlike the problem screen, so failures propagate to the
		/// click handler.
		/// </summary>
		public void SendEmail()
		{
			var email = new Intent(Android.Content.Intent.ActionSend);
			email.PutExtra(Android.Content.Intent.ExtraEmail, new[] { "servicedesk@support.example" });
			email.PutExtra(Android.Content.Intent.ExtraSubject, string.Format("BRIRENEX Mobile App feedback: {0}", FeedbackTypeEnum.Suggestion));

			var sbody = new StringBuilder();
			// DateTime.Now uses the current culture's default format in the body.
			sbody.Append(string.Format(
					"BRIRENEX Tasks in-app feedback \nType: {0} \nCreated by: {1} \nCreated: {2}", FeedbackTypeEnum.Suggestion,
					username, System.DateTime.Now));
			//System Data
			sbody.Append("\n\nTime Zone: " + tz.GetDisplayName(false, Java.Util.TimeZoneStyle.Short) + "\n" + tz.DisplayName);
			sbody.Append(string.Format("\n\nDescription:\n{0}", edittext.Text.ToString()));

			email.PutExtra(Android.Content.Intent.ExtraText, sbody.ToString());

			// Nothing is attached when the user confirmed sending without an image.
			if (AttachedScreenshot == true && selectedImage != null)
			{
				// The original content URI is attached, not the resized cache copy.
				email.PutExtra(Android.Content.Intent.ExtraStream, selectedImage);
			}

			email.SetType("message/rfc822");
			// With no try/catch, an ActivityNotFoundException from a device without a mail app
			// reaches the click handler.
			StartActivity(email);

			// Track commands in Analytics
			const string eventName = "Feedback mail send";
			Dictionary<string, string> properties = new Dictionary<string, string>
			{
				{"User Name - Feedback Type", username + " - " + FeedbackTypeEnum.Suggestion},
				{"User Name", username},
				{"Platform", Platform.Droid.ToString()}
			};

			// Runs only after StartActivity returns, so it records that the mail app was opened,
			// not that the mail was sent.
			Analytics.TrackEvent(eventName, properties);
		}

		public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			ICursor cursor = null;
			try
			{
				// resultCode is not checked. A cancelled pick is recognised only by data being
				// null.
				if (requestCode == PICK_FROM_GALLERY)
				{
					if ((data != null))
					{
						selectedImage = data.Data;
						String[] filePathColumn = { MediaStore.Images.ImageColumns.Data };
						// Any failure here or in the lines after it, such as a null cursor, is
						// logged by the general catch below.
						cursor = Activity.ContentResolver.Query(selectedImage, filePathColumn, null, null, null);
						cursor.MoveToFirst();
						int columnIndex = cursor.GetColumnIndex(filePathColumn[0]);
						imgPath = cursor.GetString(columnIndex);
						// The copy keeps the source file name in the cache directory, so images
						// with the same name from different folders share one copy.
						imgPathTarget = System.IO.Path.Combine(Activity.CacheDir.AbsolutePath, System.IO.Path.GetFileName(imgPath));
						ResizeImage(imgPath, imgPathTarget, 720, 1280);

						// Picking an image ticks the screenshot checkbox again.
						_imageView.SetImageURI(selectedImage);
						if (selectedImage != null)
						{
							// Setting Checked in code does not raise Click, so the flag has to be
							// set explicitly as well.
							checkboxpic.Checked = true;
							AttachedScreenshot = true;
						}
					}
				}
			}
			catch (Java.Lang.OutOfMemoryError)
			{
				// With the URI cleared, the send button treats the screen as having no image.
				selectedImage = null;
				Toast.MakeText(Context, "Image size is too large to attached", ToastLength.Short).Show();
			}
			catch (System.Exception ex)
			{
				Utilities.Common.ErrorLogger(ex, "FeedbackSuggestion OnActivityResult");
			}
			finally
			{
				// The null-conditional call covers a failure before the query assigned the cursor.
				cursor?.Close();
			}
		}
	}
}
