/*
 * Builds the account screen. OnCreate prepares MvvmCross and loads the Account layout. It derives
 * a culture from the device language and runs the view model's availability and financial-data
 * commands. It then sizes five payment lists and their info texts from the item counts and
 * translates every label. HandlePropertyChangeEvent, subscribed in OnCreate, later shows or hides
 * the financial panel, swaps empty lists for their no-data text, rebuilds the menu when VDB access
 * changes, and shows or dismisses a loading overlay. OnCreateOptionsMenu keeps the menu in the
 * static _menu field so the handler can change it afterwards, and logging out clears the login
 * flags and restarts at LoginView in a fresh task.
 */
using System;
using Android.App;
using Android.Views;
using Android.OS;
using Android.Widget;
using MvvmCross.Platforms.Android.Views;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using BRIRENEX.Mobile.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.Core;
using Android.Content;
using Android.Content.PM;
using Android.Preferences;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using Android.App.Admin;
using AndroidX.AppCompat.App;
using static Java.Util.Jar.Attributes;
using static BRIRENEX.Mobile.UI.Droid.Utilities.Common;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Util;
using MvvmCross.Plugin.Messenger;
using MvvmCross;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
	/// <summary>
	/// NoHistory is false, so the activity stays on the back stack after the user leaves it; label,
	/// icon and theme all come from resources.
	/// </summary>
	[Activity(Label = "@string/myaccount",NoHistory = false, Icon = "@drawable/icon", Theme = "@style/Theme.AppCompat.Light.DarkActionBar")]
	public class AccountView : BaseAccountView
	{
		private Button _ButtonLogOut;
		/// <summary>
		/// The five lists, in order: unpaid (owed), paid month to date, paid last month, paid year
		/// to date and paid last year; the flipper and no-data text fields below follow the same
		/// order.
		/// </summary>
		private ListView mListView, mListView_paidmonthtodate, mListView_paidlastmonth, mListView_paidyeartodate, mListView_paidlastyear;
		/// <summary>
		/// Static, so it is shared by all instances; it is null until OnCreateOptionsMenu has run,
		/// and HandlePropertyChangeEvent reads it to rebuild the menu.
		/// </summary>
		public static IMenu _menu;
		public static bool vdbValue;
		public static SurfaceOrientation surfaceOrientation;
		/// <summary>
		/// Each flipper pages through the panel of one list; its next and previous image buttons
		/// are wired in OnCreate.
		/// </summary>
		private ViewFlipper _flipper_owed, _flipper_monthtodate, _flipper_lastmonth, _flipper_yeartodate, _flipper_lastyear;
		/// <summary>
		/// No-data texts, one per list; they start invisible and HandlePropertyChangeEvent shows
		/// the one whose list is empty.
		/// </summary>
		private TextView Text_owed, Text_paidmonthtodate, Text_paidlastmonth, Text_paidyeartodate, Text_paidlastyear;
		/// <summary>
		/// Only one of eproc_phone and eproc_tab is assigned, by IsTablet: the EprocPanel view is
		/// read as a LinearLayout on tablets and as a RelativeLayout on phones, and the other field
		/// stays null.
		/// </summary>
		private RelativeLayout eproc_phone;
		private LinearLayout eproc_tab;
		private TextView finance_label;
		private ViewFlipper _flipper;

		protected override void OnCreate(Bundle bundle)
		{
			// The whole body is inside a try block, so any exception is logged and the screen
			// keeps whatever was set up before the failure.
			try
			{

				// Phones are locked to portrait; tablets keep any orientation.
				if (!Common.IsTablet(this))
					RequestedOrientation = ScreenOrientation.Portrait;

				// Makes sure MvvmCross setup has run before base.OnCreate, which relies on it to
				// attach the ViewModel used from here on.
				var setupSingleton = MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);
				setupSingleton.EnsureInitialized();

				base.OnCreate(bundle);

				// Every FindViewById below depends on this layout being set first.
				SetContentView(Resource.Layout.Account);

				mListView = FindViewById<ListView>(Resource.Id.ListEproc);
				mListView_paidmonthtodate = FindViewById<ListView>(Resource.Id.ListEprocPaidMonthToDate);
				mListView_paidlastmonth = FindViewById<ListView>(Resource.Id.ListEprocPaidLastMonth);

				mListView_paidyeartodate = FindViewById<ListView>(Resource.Id.ListEprocPaidYearToDate);
				mListView_paidlastyear = FindViewById<ListView>(Resource.Id.ListEprocPaidLastYear);

				Text_owed = FindViewById<TextView>(Resource.Id.Text_owed);
				Text_paidmonthtodate = FindViewById<TextView>(Resource.Id.Text_paidmonthtodate);
				Text_paidlastmonth = FindViewById<TextView>(Resource.Id.Text_paidlastmonth);
				Text_paidyeartodate = FindViewById<TextView>(Resource.Id.Text_paidyeartodate);
				Text_paidlastyear = FindViewById<TextView>(Resource.Id.Text_paidlastyear);

				finance_label = FindViewById<TextView>(Resource.Id.finance_label);

				if (Common.IsTablet(this))
					eproc_tab = FindViewById<LinearLayout>(Resource.Id.EprocPanel);
				else
					eproc_phone = FindViewById<RelativeLayout>(Resource.Id.EprocPanel);

				// The display language is asked for in the device's own language, so the names
				// matched below are native forms; a German device gives "Deutsch", which maps to
				// "de".
				string language = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default);
				string country = Java.Util.Locale.Default.GetDisplayName(Java.Util.Locale.Default);
				string locale_en = "en", locale_de = "de", locale_es = "es", locale_fr = "fr", locale_it = "it", locale_pt = "pt", locale_ptbr = "pt-BR", locale_zh = "zh";
				switch (language)
				{
					case "English": { language = locale_en; break; }
					case "Deutsch": { language = locale_de; break; }
					case "español": { language = locale_es; break; }
					case "français": { language = locale_fr; break; }
					case "italiano": { language = locale_it; break; }
					// Portuguese is split by the full display name: "português (Brasil)" gives
					// pt-BR, and any other Portuguese variant gives pt.
					case "português": { if (country == "português (Brasil)") { language = locale_ptbr; break; } else { language = locale_pt; break; } }
					case "中文": { language = locale_zh; break; }
					// Any unlisted language falls back to English, so the culture is always one of
					// the eight codes declared above.
					default: { language = locale_en; break; }
				}

				// This culture is passed explicitly to every Translate call below, so the thread's
				// current culture plays no part.
				var locale = System.Globalization.CultureInfo.GetCultureInfo(language);

				// No-data texts start hidden; HandlePropertyChangeEvent reveals the ones whose
				// list turns out empty.
				Text_owed.Visibility = ViewStates.Invisible;
				Text_paidmonthtodate.Visibility = ViewStates.Invisible;
				Text_paidlastmonth.Visibility = ViewStates.Invisible;
				Text_paidyeartodate.Visibility = ViewStates.Invisible;
				Text_paidlastyear.Visibility = ViewStates.Invisible;
				SupportActionBar.SetIcon(Resource.Drawable.ic_action_account);
				SupportActionBar.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.ParseColor("#f78a15")));

				// Subscribing before the commands run lets the handler see property changes they
				// raise.
				ViewModel.PropertyChanged += HandlePropertyChangeEvent;

				// EprocData is read right after these calls, so the sizing below uses only the
				// data present at that point, and the toast shows if none is there yet.
				ViewModel.CheckAvailabilityCommand.Execute(null);
				ViewModel.GetEprocDataCommand.Execute(null);

				//Resize Eproc WebView Height and Column Height according to content length 
				ViewGroup.LayoutParams layoutParamsListView_owed = mListView.LayoutParameters;
				ViewGroup.LayoutParams layoutParamsListView_paidmonthtodate = mListView_paidmonthtodate.LayoutParameters;
				ViewGroup.LayoutParams layoutParamsListView_paidlastmonth = mListView_paidlastmonth.LayoutParameters;
				ViewGroup.LayoutParams layoutParamsListView_paidyeartodate = mListView_paidyeartodate.LayoutParameters;
				ViewGroup.LayoutParams layoutParamsListView_paidlastyear = mListView_paidlastyear.LayoutParameters;

				//Condition for Data Found
				Eproc eprocData = ViewModel.EprocData;
				bool IsEprocAccess = ViewModel.IsEprocAccess;
				// Row height in dp. DpToPixels turns it into device pixels, so a list of 3 rows
				// gets 37 * 3 = 111 dp.
				int listitemHeight = 37;
				if (eprocData is not null)
				{
					int unpaidlistCount = ViewModel.EprocData.UnpaidList.Count;
					int monthtodatelistCount = ViewModel.EprocData.MonthToDateList.Count;
					int lastmonthlistCount = ViewModel.EprocData.LastMonthList.Count;
					int yeartodatelistCount = ViewModel.EprocData.YearToDateList.Count;
					int lastyearlistCount = ViewModel.EprocData.LastYearList.Count;

					// An empty list still keeps two rows of height, which leaves room for its "no
					// data" text; a list with rows is sized to its own count.
					if (unpaidlistCount == 0)
						layoutParamsListView_owed.Height = DpToPixels(listitemHeight * 2);
					else
						layoutParamsListView_owed.Height = DpToPixels(listitemHeight * unpaidlistCount);
					if (monthtodatelistCount == 0)
						layoutParamsListView_paidmonthtodate.Height = DpToPixels(listitemHeight * 2);
					else
						layoutParamsListView_paidmonthtodate.Height = DpToPixels(listitemHeight * monthtodatelistCount);
					if (lastmonthlistCount == 0)
						layoutParamsListView_paidlastmonth.Height = DpToPixels(listitemHeight * 2);
					else
						layoutParamsListView_paidlastmonth.Height = DpToPixels(listitemHeight * lastmonthlistCount);
					if (yeartodatelistCount == 0)
						layoutParamsListView_paidyeartodate.Height = DpToPixels(listitemHeight * 2);
					else
						layoutParamsListView_paidyeartodate.Height = DpToPixels(listitemHeight * yeartodatelistCount);
					if (lastyearlistCount == 0)
						layoutParamsListView_paidlastyear.Height = DpToPixels(listitemHeight * 2);
					else
					{
						layoutParamsListView_paidlastyear.Height = DpToPixels(listitemHeight * lastyearlistCount);
					}
				}
				else
					Android.Widget.Toast.MakeText(this, "Data Not Found", Android.Widget.ToastLength.Short).Show();
				#region Resize Eproc Column Height
				LinearLayout llEproc1 = FindViewById<LinearLayout>(Resource.Id.llEproc1);
				LinearLayout llEproc2 = FindViewById<LinearLayout>(Resource.Id.llEproc2);

				if (eprocData is not null)
				{
					ObservableCollection<Currency> unPaidList = ViewModel.EprocData.UnpaidList;
					ObservableCollection<Currency> monthToDateList = ViewModel.EprocData.MonthToDateList;
					ObservableCollection<Currency> lastMonthList = ViewModel.EprocData.LastMonthList;
					ObservableCollection<Currency> yearToDateList = ViewModel.EprocData.YearToDateList;
					ObservableCollection<Currency> lastYearList = ViewModel.EprocData.LastYearList;
					int[] arrEprocCount = { unPaidList.Count, monthToDateList.Count, lastMonthList.Count, yearToDateList.Count, lastYearList.Count };
					// Column height follows the longest of the five lists; counts 2, 5, 0, 8 and 3
					// give 8.
					int EprocCount = Enumerable.Max(arrEprocCount);
					var isTablet = BRIRENEX.Mobile.UI.Droid.Utilities.Common.IsTablet(this);
					if (isTablet)
					{
						// On large layouts the columns are capped at 6 rows: 5 rows give 37 * 5 =
						// 185 dp, and 8 rows give 37 * 6 = 222 dp.
						if (Resources.GetBoolean(Resource.Boolean.large_layout))
						{
							if (EprocCount >= 5)
							{
								if (EprocCount < 6)
								{ llEproc1.LayoutParameters.Height = DpToPixels(listitemHeight * EprocCount); llEproc2.LayoutParameters.Height = DpToPixels(listitemHeight * EprocCount); }
								else
								{ llEproc1.LayoutParameters.Height = DpToPixels(listitemHeight * 6); llEproc2.LayoutParameters.Height = DpToPixels(listitemHeight * 6); }
							}
						}
						else
						{
							// Other tablets are capped at 7 rows: 6 rows give 222 dp, and 9 rows
							// give 37 * 7 = 259 dp. Below 5 rows, and on phones, the columns keep
							// their layout height.
							if (EprocCount >= 5)
							{
								if (EprocCount < 7)
								{ llEproc1.LayoutParameters.Height = DpToPixels(listitemHeight * EprocCount); llEproc2.LayoutParameters.Height = DpToPixels(listitemHeight * EprocCount); }
								else
								{ llEproc1.LayoutParameters.Height = DpToPixels(listitemHeight * 7); llEproc2.LayoutParameters.Height = DpToPixels(listitemHeight * 7); }
							}
						}
					}
				}
				#endregion
				_ButtonLogOut = FindViewById<Button>(Resource.Id.ButtonSignOut);
				_ButtonLogOut.Click += HandleLogOut;

				var next_1 = FindViewById<ImageView>(Resource.Id.btn_eproc_nextfirst);
				var previous_1 = FindViewById<ImageView>(Resource.Id.btn_eproc_previousfirst);
				var next_2 = FindViewById<ImageView>(Resource.Id.btn_eproc_nextMonthToDate);
				var previous_2 = FindViewById<ImageView>(Resource.Id.btn_eproc_previousMonthToDate);
				var next_3 = FindViewById<ImageView>(Resource.Id.btn_eproc_nextSecond);
				var previous_3 = FindViewById<ImageView>(Resource.Id.btn_eproc_previousSecond);
				var next_4 = FindViewById<ImageView>(Resource.Id.btn_eproc_nextYearToDate);
				var previous_4 = FindViewById<ImageView>(Resource.Id.btn_eproc_previousYearToDate);
				var next_5 = FindViewById<ImageView>(Resource.Id.btn_eproc_nextThird);
				var previous_5 = FindViewById<ImageView>(Resource.Id.btn_eproc_previousThird);

				_flipper_owed = FindViewById<ViewFlipper>(Resource.Id.view_flipper_owed);
				_flipper_monthtodate = FindViewById<ViewFlipper>(Resource.Id.view_flipper_monthtodate);
				_flipper_lastmonth = FindViewById<ViewFlipper>(Resource.Id.view_flipper_lastmonth);
				_flipper_yeartodate = FindViewById<ViewFlipper>(Resource.Id.view_flipper_yeartodate);
				_flipper_lastyear = FindViewById<ViewFlipper>(Resource.Id.view_flipper_lastyear);

				// Every arrow, next or previous, calls ShowNext on its own flipper; a ViewFlipper
				// wraps from its last child back to the first.
				next_1.Click += (sender, e) => { _flipper_owed.ShowNext(); };
				previous_1.Click += (sender, e) => { _flipper_owed.ShowNext(); };
				next_2.Click += (sender, e) => { _flipper_monthtodate.ShowNext(); };
				previous_2.Click += (sender, e) => { _flipper_monthtodate.ShowNext(); };
				next_3.Click += (sender, e) => { _flipper_lastmonth.ShowNext(); };
				previous_3.Click += (sender, e) => { _flipper_lastmonth.ShowNext(); };
				next_4.Click += (sender, e) => { _flipper_yeartodate.ShowNext(); };
				previous_4.Click += (sender, e) => { _flipper_yeartodate.ShowNext(); };
				next_5.Click += (sender, e) => { _flipper_lastyear.ShowNext(); };
				previous_5.Click += (sender, e) => { _flipper_lastyear.ShowNext(); };


				#region Translate
				TextView active = FindViewById<TextView>(Resource.Id.active);
				TextView active_info = FindViewById<TextView>(Resource.Id.active_info);
				TextView active_resources = FindViewById<TextView>(Resource.Id.active_resources);
				TextView active_account = FindViewById<TextView>(Resource.Id.active_account);
				TextView active_login = FindViewById<TextView>(Resource.Id.active_login);
				TextView finance_account = FindViewById<TextView>(Resource.Id.finance_account);
				TextView heading_owed = FindViewById<TextView>(Resource.Id.heading_owed);
				TextView heading_monthtodate = FindViewById<TextView>(Resource.Id.heading_monthtodate);
				TextView heading_lastmonth = FindViewById<TextView>(Resource.Id.heading_lastmonth);
				TextView heading_yeartodate = FindViewById<TextView>(Resource.Id.heading_yeartodate);
				TextView heading_lastyear = FindViewById<TextView>(Resource.Id.heading_lastyear);
				TextView content_owed = FindViewById<TextView>(Resource.Id.content_owed);
				TextView content_monthtodate = FindViewById<TextView>(Resource.Id.content_monthtodate);
				TextView content_lastmonth = FindViewById<TextView>(Resource.Id.content_lastmonth);
				TextView content_yeartodate = FindViewById<TextView>(Resource.Id.content_yeartodate);
				TextView content_lastyear = FindViewById<TextView>(Resource.Id.content_lastyear);
				TextView finance_title = FindViewById<TextView>(Resource.Id.finance_title);

				Text_owed = FindViewById<TextView>(Resource.Id.Text_owed);
				Text_paidmonthtodate = FindViewById<TextView>(Resource.Id.Text_paidmonthtodate);
				Text_paidlastmonth = FindViewById<TextView>(Resource.Id.Text_paidlastmonth);
				Text_paidyeartodate = FindViewById<TextView>(Resource.Id.Text_paidyeartodate);
				Text_paidlastyear = FindViewById<TextView>(Resource.Id.Text_paidlastyear);

				// active_info, active_resources, active_account, active_login and finance_account
				// describe the unpaid, month-to-date, last-month, year-to-date and last-year lists
				// in that order, as the layout-parameter names pair them.
				ViewGroup.LayoutParams layoutParamsInfo_owed = active_info.LayoutParameters;
				ViewGroup.LayoutParams layoutParamsInfo_paidmonthtodate = active_resources.LayoutParameters;
				ViewGroup.LayoutParams layoutParamsInfo_paidlastmonth = active_account.LayoutParameters;
				ViewGroup.LayoutParams layoutParamsInfo_paidyeartodate = active_login.LayoutParameters;
				ViewGroup.LayoutParams layoutParamsInfo_paidlastyear = finance_account.LayoutParameters;

				//Info Annotation
				active_info.Text = BaseViewModel<object>.TranslationManager.Translate("The total amount of all invoices that have been approved but not yet paid to the translator", locale);
				// The English sentence itself is the lookup key handed to TranslationManager,
				// together with the culture chosen above.
				active_resources.Text = BaseViewModel<object>.TranslationManager.Translate("The total amount of all invoices paid to the user in the current month", locale);
				active_account.Text = BaseViewModel<object>.TranslationManager.Translate("The total amount of all invoices paid to the user in the previous month", locale);
				active_login.Text = BaseViewModel<object>.TranslationManager.Translate("The total amount of all invoices paid to the user in the current year", locale);
				finance_account.Text = BaseViewModel<object>.TranslationManager.Translate("The total amount of all invoices paid to the user in the previous year", locale);
				//Info text takes the height of its list
				layoutParamsInfo_owed.Height = layoutParamsListView_owed.Height;
				layoutParamsInfo_paidmonthtodate.Height = layoutParamsListView_paidmonthtodate.Height;
				layoutParamsInfo_paidlastmonth.Height = layoutParamsListView_paidlastmonth.Height;
				layoutParamsInfo_paidyeartodate.Height = layoutParamsListView_paidyeartodate.Height;
				layoutParamsInfo_paidlastyear.Height = layoutParamsListView_paidlastyear.Height;

				//Heading
				heading_owed.Text = BaseViewModel<object>.TranslationManager.Translate("Unpaid", locale);
				heading_monthtodate.Text = BaseViewModel<object>.TranslationManager.Translate("Month to Date", locale);
				heading_lastmonth.Text = BaseViewModel<object>.TranslationManager.Translate("Paid Last Month", locale);
				heading_yeartodate.Text = BaseViewModel<object>.TranslationManager.Translate("Year to Date", locale);
				heading_lastyear.Text = BaseViewModel<object>.TranslationManager.Translate("Paid Last Year", locale);

				//WebView Title Text 
				finance_title.Text = BaseViewModel<object>.TranslationManager.Translate("Financial Details", locale);

				//Financial Info Text (For Financial Data)
				finance_label.Text = BaseViewModel<object>.TranslationManager.Translate("* Financial information is updated once per day.", locale);

				//No Eproc Data Message
				Text_owed.Text = BaseViewModel<object>.TranslationManager.Translate(ErrorMessage.EprocNoDataMessage, locale);
				// All five lists share one no-data message key.
				Text_paidmonthtodate.Text = BaseViewModel<object>.TranslationManager.Translate(ErrorMessage.EprocNoDataMessage, locale);
				Text_paidlastmonth.Text = BaseViewModel<object>.TranslationManager.Translate(ErrorMessage.EprocNoDataMessage, locale);
				Text_paidyeartodate.Text = BaseViewModel<object>.TranslationManager.Translate(ErrorMessage.EprocNoDataMessage, locale);
				Text_paidlastyear.Text = BaseViewModel<object>.TranslationManager.Translate(ErrorMessage.EprocNoDataMessage, locale);

				//WebView Content Text 
				content_owed.Text = BaseViewModel<object>.TranslationManager.Translate("Unpaid", locale);
				// The content texts reuse the same keys as the headings, so each pair shows the
				// same translated wording.
				content_monthtodate.Text = BaseViewModel<object>.TranslationManager.Translate("Month to Date", locale);
				content_lastmonth.Text = BaseViewModel<object>.TranslationManager.Translate("Paid Last Month", locale);
				content_yeartodate.Text = BaseViewModel<object>.TranslationManager.Translate("Year to Date", locale);
				content_lastyear.Text = BaseViewModel<object>.TranslationManager.Translate("Paid Last Year", locale);
				#endregion
			}
			catch (Exception e)
			{
				// The error is logged under this tag and not rethrown, so the activity stays open.
				Utilities.Common.ErrorLogger(e, "AccountView OnCreate");
			}
		}

		/// <summary>
		/// Converts a value in dp into device pixels for the current screen density.
		/// </summary>
		private int DpToPixels(int dp)
		{
			return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Resources.DisplayMetrics);
		}
		/// <summary>
		/// Clears the login flags and opens LoginView. ClearTask with NewTask empties the back
		/// stack, so Back cannot return to this account screen.
		/// </summary>
		private void HandleLogOut(object sender, EventArgs e)
		{
			if (IsTablet(this))
			{
				// ResetParameter is called on tablets only, before the preferences are changed.
				ResetParameter();
			}
			var prefs = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
			var editor = prefs.Edit();
			editor.PutBoolean("IsUserLoggedIn", false);
			editor.PutBoolean("IsOrientationChange", false);
			// Commit writes synchronously, so IsUserLoggedIn is false on disk before LoginView
			// starts.
			editor.Commit();
			var i = new Intent(this, typeof(LoginView));
			i.AddFlags(ActivityFlags.ClearTask | ActivityFlags.ClearTop | ActivityFlags.NewTask);
			StartActivity(i);
			Finish();
		}

		/// <summary>
		/// Runs on every ViewModel PropertyChanged but acts only on IsEprocAccess, IsVDBAccess and
		/// IsEprocLoading; exceptions are logged so a failed UI update does not crash the screen.
		/// </summary>
		private void HandlePropertyChangeEvent(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				if (e.PropertyName == "IsEprocAccess")
				{
					if (ViewModel.IsEprocAccess)
					{
						// The panel to show matches the field assigned in OnCreate for this device
						// type.
						if (IsTablet(this))
						{
							eproc_tab.Visibility = ViewStates.Visible;
						}
						else
						{
							eproc_phone.Visibility = ViewStates.Visible;
						}
						// These counts dereference EprocData, so this branch expects data to be
						// present whenever access is granted.
						var unpaidlistCount = ViewModel.EprocData.UnpaidList.Count;
						var monthtodatelistCount = ViewModel.EprocData.MonthToDateList.Count;
						var lastmonthlistCount = ViewModel.EprocData.LastMonthList.Count;
						var yeartodatelistCount = ViewModel.EprocData.YearToDateList.Count;
						var lastyearlistCount = ViewModel.EprocData.LastYearList.Count;

						// An empty list is made Invisible, not Gone, so it keeps the two-row
						// height reserved in OnCreate and its no-data text shows in that space; a
						// list with rows is left as it is.
						if (unpaidlistCount == 0)
						{
							mListView.Visibility = ViewStates.Invisible;
							Text_owed.Visibility = ViewStates.Visible;
						}
						if (monthtodatelistCount == 0)
						{
							mListView_paidmonthtodate.Visibility = ViewStates.Invisible;
							Text_paidmonthtodate.Visibility = ViewStates.Visible;
						}
						if (lastmonthlistCount == 0)
						{
							mListView_paidlastmonth.Visibility = ViewStates.Invisible;
							Text_paidlastmonth.Visibility = ViewStates.Visible;
						}
						if (yeartodatelistCount == 0)
						{
							mListView_paidyeartodate.Visibility = ViewStates.Invisible;
							Text_paidyeartodate.Visibility = ViewStates.Visible;
						}
						if (lastyearlistCount == 0)
						{
							mListView_paidlastyear.Visibility = ViewStates.Invisible;
							Text_paidlastyear.Visibility = ViewStates.Visible;
						}
					}
					else
					{
						// Without access the panel is set to Gone, so it takes no space in the
						// layout.
						if (IsTablet(this))
						{
							eproc_tab.Visibility = ViewStates.Gone;
						}
						else
						{
							eproc_phone.Visibility = ViewStates.Gone;
						}
					}
				}
				if (e.PropertyName == "IsVDBAccess")
				{
					if (_menu != null)
					{
						// The menu is cleared and rebuilt with only the availability and settings
						// items, replacing what OnCreateOptionsMenu inflated.
						_menu.Clear();
						_menu.Add(1, Resource.Id.action_availability, 1, Resource.String.MenuAvailability).SetIcon(Resource.Drawable.ic_action_availability).SetShowAsAction(ShowAsAction.Always);
						_menu.Add(1, Resource.Id.action_settings, 2, Resource.String.Menusettings).SetIcon(Resource.Drawable.ic_menu_setting).SetShowAsAction(ShowAsAction.Always);

					}
					// Settings stays visible either way; only the availability item follows
					// IsVDBAccess.
					if (ViewModel.IsVDBAccess)
					{
						_menu.FindItem(Resource.Id.action_availability).SetVisible(true);
						_menu.FindItem(Resource.Id.action_settings).SetVisible(true);
					}
					else
					{
						_menu.FindItem(Resource.Id.action_availability).SetVisible(false);
						_menu.FindItem(Resource.Id.action_settings).SetVisible(true);

					}
				}

				if (e.PropertyName == "IsEprocLoading")
				{
					if (ViewModel.IsEprocLoading)
					{
						// The format string is shown as the overlay text; progress -1 gives a
						// spinner without a percentage, and the 30-second timeout lets the overlay
						// close on its own.
						AndroidHUD.AndHUD.Shared.Show(this, string.Format(Application.Context.GetString(Resource.String.Data_Loading)), -1, AndroidHUD.MaskType.Black, TimeSpan.FromSeconds(30));
					}
					// When loading finishes, the overlay is dismissed on the next change of this
					// property.
					if (!ViewModel.IsEprocLoading)
					{
						AndroidHUD.AndHUD.Shared.Dismiss(this);
					}
				}
			}
			catch (Exception exception)
			{
				Utilities.Common.ErrorLogger(exception, "AccountView HandlePropertyChange");
			}
		}

		/// <summary>
		/// Sets the back arrow, inflates the main menu and keeps it in _menu so that later
		/// VDB-access changes can rebuild it.
		/// </summary>
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			SupportActionBar.SetDisplayShowHomeEnabled(true);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			// The custom up arrow is set only on API levels above JellyBeanMr1 (17); older devices
			// keep the default one.
			if (currentapiVersion > BuildVersionCodes.JellyBeanMr1)
			{
				SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.abc_ic_ab_back_holo_dark_am);
			}
			var inflater = MenuInflater;
			inflater.Inflate(Resource.Menu.main, menu);

			// Availability starts visible only with VDB access; settings keeps the visibility
			// given in the menu resource.
			if (ViewModel.IsVDBAccess)
			{

				menu.FindItem(Resource.Id.action_availability).SetVisible(true);

			}
			else
			{
				menu.FindItem(Resource.Id.action_availability).SetVisible(false);
			}
			_menu = menu;

			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{

			// Home (the up arrow) closes this activity, and the other two items hand navigation to
			// ViewModel commands; every item still passes on to the base handler.
			switch (item.ItemId)
			{
				case global::Android.Resource.Id.Home:
					Finish();
					break;

				case Resource.Id.action_availability:
					ViewModel.ShowAvailabilityCommand.Execute(null);
					break;

				case Resource.Id.action_settings:
					ViewModel.ShowSettingCommand.Execute(null);
					break;
			}

			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Publishes a CollectionChangedMessage through the MvvmCross messenger so subscribers can
		/// reload their lists, then closes this screen.
		/// </summary>
		private void RefreshListScreen()
		{
			var message = new CollectionChangedMessage(this);
			Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);
			Finish();
		}

		public override void OnBackPressed()
		{
			// MainView is started before the default back handling finishes this activity, so Back
			// from here always leads to MainView.
			StartActivity(typeof(MainView));
			base.OnBackPressed();
		}

		/// <summary>
		/// After a configuration change handled in place, the action bar icon and background colour
		/// are set again.
		/// </summary>
		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			SupportActionBar.SetIcon(Resource.Drawable.ic_action_account);
			SupportActionBar.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.ParseColor("#f78a15")));
		}
	}
}
