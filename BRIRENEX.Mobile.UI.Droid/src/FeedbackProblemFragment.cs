/*
 * Builds the problem-report screen and sends it as an email. OnCreateView translates the labels
 * into the device language, collects device and app details into fields, and wires the controls.
 * Tapping the image opens the gallery, and OnActivityResult stores the picked image in
 * selectedImage. The back button checks the description, asks for confirmation if a screenshot is
 * wanted but none is picked, and then calls SendEmail. SendEmail reads the fields filled by those
 * steps, so OnCreateView must have run first.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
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
	public class FeedbackProblemFragment : MvvmCross.Droid.Support.V4.MvxFragment
	{
		public string path;
		/// <summary>
		/// Static, so every instance of this fragment shares one reference, and the most recently
		/// created view holds it.
		/// </summary>
		public static ImageView _imageView;
		/// <summary>
		/// Set by the screenshot checkbox and forced to true when an image is picked; SendEmail
		/// reads it to decide on an attachment.
		/// </summary>
		public bool AttachedScreenshot = true;
		/// <summary>
		/// Starts true and is toggled by the system-data checkbox; it decides whether SendEmail
		/// adds the System Data section.
		/// </summary>
		public bool AttachedData = true;
		public string androidOS;
		/// <summary>
		/// Read once when the instance is constructed, so later changes to FeedbackView.username
		/// are not seen here.
		/// </summary>
		public string username = FeedbackView.username;
		public string version;
		public int versionCode;
		public CheckBox checkboxpic;
		AlertDialog.Builder builder;
		public EditText edittext;
		/// <summary>
		/// The default time zone is captured at construction; its short and long names go into the
		/// email header.
		/// </summary>
		Java.Util.TimeZone tz = Java.Util.TimeZone.Default;
		string imgPath;
		string imgPathTarget;
		/// <summary>
		/// Null means no image has been picked, or the last pick ran out of memory; it is passed as
		/// the email attachment.
		/// </summary>
		public Android.Net.Uri selectedImage;
		int widthInPx;
		int heightInPx;
		public string dpi;
		public string device;

		/// <summary>
		/// Request code passed to StartActivityForResult and matched again in OnActivityResult.
		/// </summary>
		private static int PICK_FROM_GALLERY = 999;
		private int currentapiVersion = (int)Android.OS.Build.VERSION.SdkInt;
		String ModelName = Android.OS.Build.Model;
		string ManufacturerName = Android.OS.Build.Manufacturer;
		string ProductName = Android.OS.Build.Product;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Keeps this instance across configuration changes such as rotation, so fields like
			// selectedImage and the checkbox flags survive.
			RetainInstance = true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var v = this.BindingInflate(Resource.Layout.feedback_problem, null);
			var askquestionmsg = v.FindViewById<TextView>(Resource.Id.txt_askquestionmsg);
			var askdescriptionmsg = v.FindViewById<TextView>(Resource.Id.txt_description);
			var systemmsg = v.FindViewById<TextView>(Resource.Id.txt_systemmsg);
			var screenshotmsg = v.FindViewById<TextView>(Resource.Id.txt_screenshotmsg);
			edittext = v.FindViewById<EditText>(Resource.Id.edDesc);

			//getting current device language and its display name
			var languageCode = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default);
			var displayName = Java.Util.Locale.Default.GetDisplayName(Java.Util.Locale.Default);

			// The language name comes back in its own language, so it is matched against native
			// spellings. For example, a German device yields "Deutsch", which maps to "de".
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
					// Only the display name tells Brazilian Portuguese apart; any other Portuguese
					// variant maps to plain "pt".
					if (displayName == "português (Brasil)")
						languageCode = "pt-BR";
					else
						languageCode = "pt";
					break;

				case "中文":
					languageCode = "zh";
					break;

				// Any language not listed falls back to English.
				default:
					languageCode = "en";
					break;
			}
			// This culture is also captured by the back-button handler, so validation and dialog
			// texts use the same language as the labels.
			var cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(languageCode);

			askquestionmsg.Text = BaseViewModel<object>.TranslationManager.Translate("Have you encountered a problem in the BRIRENEX Tasks app that you want us to know about?", cultureInfo);
			askdescriptionmsg.Text = BaseViewModel<object>.TranslationManager.Translate("Describe it below.", cultureInfo);
			systemmsg.Text = BaseViewModel<object>.TranslationManager.Translate("Include system data to help us diagnose the issue?", cultureInfo);
			screenshotmsg.Text = BaseViewModel<object>.TranslationManager.Translate("Include screenshot to illustrate the problem?", cultureInfo);
			edittext.Hint = BaseViewModel<object>.TranslationManager.Translate("Describe your problem here", cultureInfo);

			_imageView = v.FindViewById<ImageView>(Resource.Id.img_screenshot);
			// Opens the gallery picker; the result arrives in OnActivityResult under
			// PICK_FROM_GALLERY.
			_imageView.Click += (e, o) =>
			{
				Intent getImageFromGallery = new Intent(Intent.ActionPick, Android.Provider.MediaStore.Images.Media.ExternalContentUri);
				StartActivityForResult(getImageFromGallery, PICK_FROM_GALLERY);
			};

			var checkbox = v.FindViewById<CheckBox>(Resource.Id.checkbox_systemdata);
			checkbox.Click += (o, e) =>
			{
				if (checkbox.Checked)
				{
					AttachedData = true;
				}
				else
				{
					AttachedData = false;
				}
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

			DisplayMetrics displayMetrics = Resources.DisplayMetrics;
			widthInPx = displayMetrics.WidthPixels;
			heightInPx = displayMetrics.HeightPixels;

			var metrics = Context.Resources.DisplayMetrics;
			// Checks run from highest to lowest, so the first match wins. For example, a density
			// of 2.625 fails the 4.0 and 3.0 checks and gives "xhdpi ~320dpi". Below 0.75, dpi
			// stays null.
			if (metrics.Density >= 4.0)
			{
				dpi = "xxxhdpi ~640dpi";
			}
			else if (metrics.Density >= 3.0)
			{
				dpi = "xxhdpi ~480dpi";
			}
			else if (metrics.Density >= 2.0)
			{
				dpi = "xhdpi ~320dpi";
			}
			else if (metrics.Density >= 1.5)
			{
				dpi = "hdpi ~240dpi";
			}
			else if (metrics.Density >= 1.33)
			{
				dpi = "tvdpi ~213dpi";
			}
			else if (metrics.Density >= 1.0)
			{
				dpi = "mdpi ~160dpi";
			}
			else if (metrics.Density >= 0.75)
			{
				dpi = "ldpi ~120dpi";
			}

			if (Utilities.Common.IsTablet(Context))
			    device = "Tablet";
			else
				device = "Mobile";

			// On a first view this always runs because the field starts true. With a retained
			// instance, it keeps whatever the user last chose.
			if (AttachedData == true)
			{
				//OS Version
				androidOS = Android.OS.Build.VERSION.Release;

				//app version
				Android.Content.PM.PackageManager manager = Context.PackageManager;
				Android.Content.PM.PackageInfo info = manager.GetPackageInfo(Context.PackageName, 0);
				version = info.VersionName;
				versionCode = info.VersionCode;
			}


			//datetime
			var cDT = System.DateTime.Now.ToLocalTime();
			if (System.DateTime.Now.IsDaylightSavingTime() == true)
			{
				cDT = cDT.AddHours(1);
			}

			String deteTime = string.Format("Date & Time: {0}", cDT);
			//send email
			var backCommand = v.FindViewById<Button>(Resource.Id.backcommand);
			// Runs one of three paths: an empty or whitespace description shows an inline error, a
			// checked screenshot box with no image asks for confirmation, and anything else sends
			// at once.
			backCommand.Click += delegate {
				if (String.IsNullOrWhiteSpace(edittext.Text))
				{
					edittext.Error = BaseViewModel<object>.TranslationManager.Translate("Please enter description", cultureInfo);
				}
				else if (selectedImage == null && checkboxpic.Checked == true)
				{
					// Choosing yes sends the email without an attachment. Choosing no closes the
					// dialog and sends nothing.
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
		/// Scales the picked image down to fit within maxWidth x maxHeight into imgPathTarget, a
		/// copy in the app's cache, so the user's gallery file is left as it is.
		/// </summary>
		public void ResizeImage(string imgPath, String imgPathTarget, float maxWidth, float maxHeight)

		{
			// Nothing happens if the copy already exists or the source file is missing.
			if (!System.IO.File.Exists(imgPathTarget) && System.IO.File.Exists(imgPath))
			{
				// InJustDecodeBounds is false, so the full bitmap is decoded into memory, not only
				// its dimensions.
				var options = new Android.Graphics.BitmapFactory.Options { InJustDecodeBounds = false, InPurgeable = true };

				using (var bmp = Android.Graphics.BitmapFactory.DecodeFile(imgPath, options))
				{
					if (bmp != null)
					{
						// The smaller of the two ratios keeps the aspect ratio within both limits.
						// For example, a 1000×2000 image with limits 720×1280 gives min(0.72,
						// 0.64) = 0.64.
						float ratio = System.Math.Min(maxWidth / bmp.GetBitmapInfo().Width, maxHeight / bmp.GetBitmapInfo().Height);

						var dir = System.IO.Path.GetDirectoryName(imgPathTarget);
						if (!System.IO.Directory.Exists(dir))
						{
							System.IO.Directory.CreateDirectory(dir);
						}

						// Only images needing at least a 10% reduction are written. The 1000×2000
						// example becomes 640×1280, while a ratio above 0.9 writes no copy at all.
						if (ratio <= 0.9)
						{
							var width = (int)(ratio * bmp.GetBitmapInfo().Width);
							var height = (int)(ratio * bmp.GetBitmapInfo().Height);
							using (var resizedBmp = Android.Graphics.Bitmap.CreateScaledBitmap(bmp, width, height, true))
							{
								using (System.IO.Stream fs = System.IO.File.Create(imgPathTarget))
								{
									// A target ending in "png" is written losslessly; every other
									// extension is written as JPEG at quality 95.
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

		public void SendEmail()
		{
			try 
			{
				// Builds an ACTION_SEND intent with a fixed recipient and a subject naming the
				// Problem feedback type.
				var email = new Intent(Android.Content.Intent.ActionSend);
				email.PutExtra(Android.Content.Intent.ExtraEmail, new[] { "servicedesk@support.example" });
				email.PutExtra(Android.Content.Intent.ExtraSubject, string.Format("BRIRENEX Mobile App feedback: {0}", FeedbackTypeEnum.Problem));

				var sbody = new StringBuilder();
				// The header holds the user, the current time, and the time zone's short and long
				// names, each separated by newlines.
				sbody.Append(string.Format(
						"BRIRENEX Tasks in-app feedback \nType: {0} \nCreated by: {1} \nCreated: {2}", FeedbackTypeEnum.Problem,
						      username, System.DateTime.Now + "\n" + tz.GetDisplayName(false, Java.Util.TimeZoneStyle.Short) + " - " + tz.DisplayName));
				// Uses the values OnCreateView stored. If OnCreateView did not run, these values
				// are empty or zero.
				if (AttachedData)
				{
					sbody.Append(string.Format(
						"\n\nSystem Data:\nPlatform : {0}\nApp version : {1}\nOS version : {2}","Android "+ device, version, androidOS));
					sbody.Append("\nAPI Version: " + currentapiVersion + "\nManufacturer Name: " + ManufacturerName + "\nModel Name: " + ModelName);
					sbody.Append("\nScreen DPI: " + dpi);
				}
				sbody.Append(string.Format("\n\nDescription:\n{0}", edittext.Text.ToString()));

				email.PutExtra(Android.Content.Intent.ExtraText, sbody.ToString());

				// Nothing is attached when the user confirmed sending without an image.
				if (AttachedScreenshot == true && selectedImage != null)
				{
					email.PutExtra(Android.Content.Intent.ExtraStream, selectedImage);
				}

				// The "message/rfc822" MIME type narrows the chooser to apps that handle email
				// messages.
				email.SetType("message/rfc822");
				StartActivity(email);

				// Track commands in Analytics
				const string eventName = "Feedback mail send";
				// The event is tracked only after StartActivity returns. If any earlier step
				// throws, the catch below logs the error and no event is recorded.
				Dictionary<string, string> properties = new Dictionary<string, string>
				{
					{"User Name - Feedback Type", username + " - " + FeedbackTypeEnum.Problem},
					{"User Name", username},
					{"Platform", Platform.Droid.ToString()}
				};

				Analytics.TrackEvent(eventName, properties);
			}
			catch(System.Exception ex)
			{
				Utilities.Common.ErrorLogger(ex, "FeedbackProblem SendEmail");
			}
		}

		public override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			ICursor cursor = null;
			try
			{
				// Handles only the gallery request code with non-null data; every other result is
				// ignored.
				if (requestCode == PICK_FROM_GALLERY)
				{
					if ((data != null))
					{
						selectedImage = data.Data;
						String[] filePathColumn = { MediaStore.Images.ImageColumns.Data };
						cursor = Activity.ContentResolver.Query(selectedImage, filePathColumn, null, null, null);
						// Reads the file path from the media store's data column so the file can
						// be resized into a copy in the app's cache.
						cursor.MoveToFirst();
						int columnIndex = cursor.GetColumnIndex(filePathColumn[0]);

						imgPath = cursor.GetString(columnIndex);
						// The copy keeps the source file name but goes into the app's cache
						// directory, so a pick with the same name reuses any existing copy.
						imgPathTarget = System.IO.Path.Combine(Activity.CacheDir.AbsolutePath, System.IO.Path.GetFileName(imgPath));
						ResizeImage(imgPath, imgPathTarget, 720, 1280);

						// Shows the picked image and ticks the screenshot box, so a later send
						// attaches it without asking.
						_imageView.SetImageURI(selectedImage);
						if (selectedImage != null)
						{
							checkboxpic.Checked = true;
							AttachedScreenshot = true;
						}
					}
				}
			}
			catch (Java.Lang.OutOfMemoryError)
			{
				// Clearing the selection makes SendEmail skip the attachment. The confirmation
				// dialog appears again if the screenshot box is still ticked.
				selectedImage = null;
				Toast.MakeText(Context, "Image size is too large to attached", ToastLength.Short).Show();
			}
			catch (System.Exception ex)
			{
				Utilities.Common.ErrorLogger(ex, "OnActivityResult");
			}
			finally
			{
				// The cursor is null when no query ran, which the null-conditional call allows
				// for.
				cursor?.Close();
			}
		}

		public override void OnResume()
		{
			base.OnResume();

		}
	}
}
