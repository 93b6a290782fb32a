/*
 * Runs an availability calendar screen. A custom calendar view and a list show the view model's
 * availability events, and tapping a date, a list row or the add action opens a popup to edit
 * title, start and end. Save, delete and date checks go to view model commands. The view model's
 * PropertyChanged events drive the rest: loading indicator, error highlights, closing the popup
 * and recolouring the calendar. Popup widgets, the open dialog and the chosen dates live in fields
 * and statics that the click handlers and the nested date picker read later, so the popup must be
 * built before those handlers run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BRIRENEX.Mobile.Core.ViewModels;
using static Android.App.DatePickerDialog;
using static BRIRENEX.Mobile.Core.ViewModels.BaseViewModel<object>;
using Android.Text.Format;
using Java.Util;
using Android.Util;
using BRIRENEX.Mobile.UI.Droid.Controller;
using Java.Text;
using BRIRENEX.Mobile.Core.Models;
using MvvmCross.Droid.Support.V7.AppCompat;
using BRIRENEX.Mobile.Core.Helpers;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using BRIRENEX.Mobile.UI.Droid.Views;
using BRIRENEX.Mobile.UI.Droid.Utilities;

namespace BRIRENEX.Mobile.UI.Droid
{
    /// <summary>
    /// Single-instance launch mode keeps one copy of this activity in its task, so relaunching it
    /// reuses the existing instance and its fields.
    /// </summary>
    [Activity(Label = "@string/availability_calendar", Icon = "@drawable/icon", Theme = "@style/Theme.AppCompat.Light.DarkActionBar", NoHistory = false, LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
    
    public class CalendarActivity : BaseAvailabilityView, CalendarListener
    {
        /// <summary>
        /// Custom calendar widget; it receives day taps and month changes through CalendarListener
        /// and takes its colour list from getEventColorDates.
        /// </summary>
        private CustomCalendarView calendarView;
        /// <summary>
        /// Static copy of the last date tapped on the calendar, written when a popup opens.
        /// </summary>
        public static Java.Util.Date formatterdate;
        private AndroidX.AppCompat.App.AlertDialog.Builder builder;
        /// <summary>
        /// The popup currently shown. It is assigned only in showEventPopup and dismissed by save
        /// completion, event-list refresh, delete and cancel.
        /// </summary>
        private AndroidX.AppCompat.App.AlertDialog alert;
        /// <summary>
        /// Start and end date labels in the popup; the date picker callbacks write the chosen date
        /// here as dd/MM/yyyy.
        /// </summary>
        private TextView _dateDisplayStart, _dateDisplayEnd;
        private ImageView _dateSelectButtonStart, _dateSelectButtonEnd;
        private EditText ed_popup;
        private TextView tx_start, tx_end;
        /// <summary>
        /// Last date received from the calendar tap or the add action, kept as a Java Date.
        /// </summary>
        private Java.Util.Date newdatetime;
        DateTime dateAndTime = DateTime.Now;
        Java.Util.TimeZone tz = Java.Util.TimeZone.Default;
        Java.Text.SimpleDateFormat df = new Java.Text.SimpleDateFormat("dd/MM/yyyy");
        private TextView start_validation, end_validation;
        /// <summary>
        /// Start and end of the event being edited; Save and date validation send these to the view
        /// model, not the label text.
        /// </summary>
        DateTime startDate;
        DateTime endDate;
        private Java.Text.DateFormat formatter;
        /// <summary>
        /// Cleared when a start or end error is shown.
        /// </summary>
        public bool startdate_validation = true;
        public bool enddate_validation = true;
        public bool saveEndValidation = true;
        /// <summary>
        /// Position of the last tapped list row; Save and delete use it to look up the
        /// AvailabilityId in the view model list.
        /// </summary>
        public int itemclicked = -1;
        private Button bt_delete;
        public static List<VendorAvailability> mItems;
        private ListView mListView;
        /// <summary>
        /// These statics are shared with the nested DatePickerFragment, which has no reference to
        /// the activity instance.
        /// </summary>
        public static Java.Util.Calendar mycal;
        public static DateTime currently;
        public static DateTime selectedDate;
        /// <summary>
        /// Start date the date picker opens on, for both the start and the end picker.
        /// </summary>
        public static DateTime startDatepopup;
        public static DateTime endDatepopup;
        /// <summary>
        /// Global flag of the tapped list event; global events do not open the edit popup.
        /// </summary>
        public static bool GarvenoEvent = false;
        public DateTime listClickDate;
        public string listclickEvent;
        private ListView mvxListView;
        public int eventId;
        /// <summary>
        /// True when the popup was opened from the list (edit existing), false when opened from a
        /// date (new event); SaveChanges branches on it.
        /// </summary>
        public bool inList;
        public static VendorAvailability objVendorEvent;
        public static DateTime pickerDate;
        /// <summary>
        /// True while a popup opened by showEventPopup is showing; the IsEventListReceived handler
        /// closes it only in that case.
        /// </summary>
        public bool alertOpen;
        /// <summary>
        /// Culture used to translate the view model's error keys, chosen at the end of OnCreate
        /// from the device language.
        /// </summary>
        public System.Globalization.CultureInfo cultureInfo;
        /// <summary>
        /// One entry per calendar day to colour: the day and the GlobalEvent flag of the event
        /// covering it.
        /// </summary>
        public List<System.Tuple<DateTime, bool>> EventColorDates { get; set; }

        /// <summary>
        /// Unsubscribes from the view model before teardown so it no longer calls back into this
        /// destroyed activity.
        /// </summary>
        protected override void OnDestroy()
        {
            ViewModel.PropertyChanged -= HandlePropertyChangeEvent;
            base.OnDestroy();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                // The orientation lock is set before base.OnCreate, so phones never lay out in
                // landscape.
                if (!Common.IsTablet(this))
                {
                    RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                }

                base.OnCreate(savedInstanceState);
                SetContentView(Resource.Layout.CalendarView);

                // A second, bound copy of the layout is inflated; mvxListView comes from that
                // copy, while mListView below is found in the content view that is actually shown.
                var boundLayout = this.BindingInflate(Resource.Layout.CalendarView, null);

                mvxListView = boundLayout.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.listView1);
                mvxListView.Clickable = true;
                calendarView = (CustomCalendarView)FindViewById(Resource.Id.calendar_view);
                mListView = FindViewById<ListView>(Resource.Id.listView1);
                mListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(mListView_ItemClick);
                mListView.ItemLongClick += new EventHandler<AdapterView.ItemLongClickEventArgs>(mListView_ItemLongClick);
                Java.Util.Calendar calendar = Java.Util.Calendar.GetInstance(Java.Util.Locale.Default);
                // The value 1 is Java's Calendar.SUNDAY constant, so weeks start on Sunday; days
                // of neighbouring months are hidden.
                calendarView.setFirstDayOfWeek(1);
                calendarView.setShowOverflowDate(false);
                calendarView.refreshCalendar(calendar);
                calendarView.setCalendarListener(this);


                SupportActionBar.SetIcon(Resource.Mipmap.Icon);
                // Sets the background color to Actionbar
                SupportActionBar.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.ParseColor("#f78a15")));
                SupportActionBar.Elevation = 10;

                // The binding set has no bindings added; the list and calendar are filled through
                // the property-change handler below.
                var set = this.CreateBindingSet<CalendarActivity, AvailabilityViewModel>();
                set.Apply();

                // Subscribing here, after all views are found, lets every handler branch touch
                // them; OnDestroy removes it.
                ViewModel.PropertyChanged += HandlePropertyChangeEvent;

                getEventColorDates();
                calendarView.setDeleteEventColorDate();
                // The loading indicator shows with a 15-second timeout until the IsLoading change
                // dismisses it.
                AndroidHUD.AndHUD.Shared.Show(this, String.Format(Android.App.Application.Context.GetString(Resource.String.LoadingMsg)), -1, AndroidHUD.MaskType.Clear, TimeSpan.FromSeconds(15), null, true, null);







                // Builds and wires a popup view so the popup fields are non-null before any tap;
                // showEventPopup replaces all of these with a fresh view each time it runs.
                builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.AvailabilityTheme);
                View view = LayoutInflater.Inflate(Resource.Layout.Popup, null);
                builder.SetView(view);
                Dialog popupDialog = new Dialog(this);
                popupDialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                popupDialog.SetCanceledOnTouchOutside(false);

                var btnSave = view.FindViewById<Button>(Resource.Id.bt_save);
                var btnCancel = view.FindViewById<Button>(Resource.Id.bt_cancel);
                bt_delete = view.FindViewById<Button>(Resource.Id.bt_delete);
                tx_start = view.FindViewById<TextView>(Resource.Id.tx_dateDisplayStart);
                tx_end = view.FindViewById<TextView>(Resource.Id.tx_dateDisplayEnd);
                
                ed_popup = view.FindViewById<EditText>(Resource.Id.ed_title);
                start_validation = view.FindViewById<TextView>(Resource.Id.start_empty_validation);
                end_validation = view.FindViewById<TextView>(Resource.Id.end_empty_validation);
                start_validation.Visibility = ViewStates.Gone;
                end_validation.Visibility = ViewStates.Gone;
                bt_delete.Visibility = ViewStates.Visible;
                _dateDisplayStart = view.FindViewById<TextView>(Resource.Id.tx_dateDisplayStart);
                //Set the Start date and End Date Select Button so that when you press Button Datepicker is visible to select the Date
                _dateSelectButtonStart = view.FindViewById<ImageView>(Resource.Id.popup_start_calendar);
                _dateSelectButtonStart.Click += DateSelect_Start;
                _dateDisplayEnd = view.FindViewById<TextView>(Resource.Id.tx_dateDisplayEnd);
                _dateSelectButtonEnd = view.FindViewById<ImageView>(Resource.Id.popup_end_calendar);
                _dateSelectButtonEnd.Click += DateSelect_End;

                // Getting the culture information of the selected Language
                string lang = Java.Util.Locale.Default.GetDisplayLanguage(Java.Util.Locale.Default);
                string displayName = Java.Util.Locale.Default.GetDisplayName(Java.Util.Locale.Default);
                switch (lang)
                {
                    case "English":
                        lang = "en"; break;
                    case "Deutsch":
                        lang = "de"; break;
                    case "español":
                        lang = "es"; break;
                    case "français":
                        lang = "fr"; break;
                    case "italiano":
                        lang = "it"; break;
                    case "português":
                        if (displayName == "português (Brasil)")
                        {
                            lang = "pt-BR";
                        }
                        else
                        {
                            lang = "pt";
                        }
                        break;
                    case "中文":
                        lang = "zh"; break;
                    default:
                        lang = "en"; break;
                }
                cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(lang);
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "Calendar Arctivity Oncreate");

            }
        }


        /// <summary>
        /// Reacts to view model property changes by name; each branch reads the current view model
        /// value, so the order of notifications decides what the popup shows.
        /// </summary>
        private void HandlePropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            try
            {
                if (e.PropertyName == "IsLoading")
                {

                    // Loading true shows the indicator with a 30-second timeout. Loading false
                    // rebuilds the day colours, hides the indicator and closes the popup.
                    if (ViewModel.IsLoading)
                    {
                        AndroidHUD.AndHUD.Shared.Show(this, String.Format(Android.App.Application.Context.GetString(Resource.String.LoadingMsg)), -1, AndroidHUD.MaskType.Clear, TimeSpan.FromSeconds(30), null, true, null);
                    }
                    else
                    {
                        getEventColorDates();
                        calendarView.setEventColorDate();
                        AndroidHUD.AndHUD.Shared.Dismiss(this);
                        alert.Dismiss();
                    }
                }
                else if (e.PropertyName == "IsEventListReceived")
                {
                    // A newly received event list closes only a popup opened through
                    // showEventPopup, then recolours the calendar with the new events.
                    if (ViewModel.IsEventListReceived)
                    {
                        if (alertOpen == true)
                        {
                            alert.Dismiss();
                            alertOpen = false;
                            getEventColorDates();
                            calendarView.setDeleteEventColorDate();
                        }
                    }
                }
                else if (e.PropertyName == "DatesToColor")
                {

                }
                else if (e.PropertyName == "IsStartDateError")
                {

                    // Each error flag turns the matching field red and shows the translated
                    // AvailabilityErrorMessage prefixed with "*"; a false flag changes nothing
                    // here.
                    if (ViewModel.IsStartDateError == true)
                    {
                        tx_start.SetBackgroundResource(Resource.Drawable.edit_textgeneric_check);
                        start_validation.Visibility = ViewStates.Visible;
                        startdate_validation = false;
                        start_validation.Text = "* " + TranslationManager.Translate(ViewModel.AvailabilityErrorMessage, cultureInfo);
                    }
                }
                else if (e.PropertyName == "IsEndDateError")
                {
                    if (ViewModel.IsEndDateError == true)
                    {
                        tx_end.SetBackgroundResource(Resource.Drawable.edit_textgeneric_check);
                        end_validation.Visibility = ViewStates.Visible;
                            saveEndValidation = false;
                        end_validation.Text = "* " + TranslationManager.Translate(ViewModel.AvailabilityErrorMessage, cultureInfo);
                    }
                }
                else if (e.PropertyName == "IsTitleError")
                {
                    if (ViewModel.IsTitleError == true)
                    {
                        ed_popup.Error = "* " + TranslationManager.Translate(ViewModel.AvailabilityErrorMessage, cultureInfo);
                    }
                }

                else if (e.PropertyName == "AvailabilityErrorMessage")
                {
                    // An empty error message is the signal to clear both date highlights; the
                    // title error is not reset here.
                    if (ViewModel.AvailabilityErrorMessage == string.Empty)
                    {
                        ChangeToDefaultColor();
                    }
                }
                else if (e.PropertyName == "IsVDBUserError")
                {
                    if (ViewModel.IsVDBUserError == true)
                    {
                        VdbError(ViewModel.VDBUserErrorMessage);
                    }
                }
            }

            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "Calendar Arctivity HandlePropertyChange");
            }
        }

        /// <summary>
        /// Delegates to ShowErrorPopup, which shows its own fixed translated access-denied text.
        /// </summary>
        private void VdbError(string errorMessage)
        {
            ShowErrorPopup();
        }

        /// <summary>
        /// Shows a modal error dialog whose positive button opens AccountView so the user can sign
        /// in again; tapping outside does not close it.
        /// </summary>
        private void ShowErrorPopup()
        {
            try
            {
                Android.App.AlertDialog.Builder invalidData = new Android.App.AlertDialog.Builder(this);
                invalidData.SetTitle(Resource.String.ErrorLiteral);
                invalidData.SetMessage(TranslationManager.Translate(ErrorMessage.VDBAccessDeniedMessage, cultureInfo));
                invalidData.SetPositiveButton(Resource.String.SignInMsg, (senderAlert, args) =>
                {
                    StartActivity(typeof(BRIRENEX.Mobile.UI.Droid.Views.AccountView));
                });
                
                Dialog dialog = invalidData.Create();
                dialog.Show();
                dialog.SetCanceledOnTouchOutside(false);
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "Calendar Activity error message popup");
            }
        }

        // To Change the Error background after valid entered Changing it to normal background
        private void ChangeToDefaultColor()
        {
            // Restores the normal background on both date labels and hides both validation texts.
            try
            {
                tx_start.SetBackgroundResource(Resource.Drawable.edit_textgeneric);
                start_validation.Visibility = ViewStates.Gone;
                tx_end.SetBackgroundResource(Resource.Drawable.edit_textgeneric);
                end_validation.Visibility = ViewStates.Gone;
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "Calendar Arctivity ChangeToDefaultColor");
            }


        }
        //Builds the dates to color in the calendar from the events of the view model
        public void getEventColorDates()
        {
            try
            {
                if (ViewModel != null)
                {
                    // The list is rebuilt from scratch on each call, so removed events lose their
                    // colour.
                    EventColorDates = new List<System.Tuple<DateTime, bool>>();
                    foreach (var item in ViewModel.AvailabilityEventList)
                    {
                        int diffDays;
                        // An event with no end is treated as one day by writing EventStart into
                        // the item's EventEnd, which changes the view model's own object.
                        if (item.EventEnd == DateTime.MinValue)
                        {
                            item.EventEnd = item.EventStart;
                            // Days are counted between calendar dates, ignoring time, and the loop
                            // is inclusive. An event spanning the 3rd to the 5th gives diffDays 2
                            // and adds the 3rd, 4th and 5th.
                            diffDays = Convert.ToInt32((item.EventEnd.Date - item.EventStart.Date).TotalDays);
                            for (int i = 0; i <= diffDays; i++)
                            {
                                EventColorDates.Add(new System.Tuple<DateTime, bool>(item.EventStart.Date.AddDays(i), item.GlobalEvent));
                            }
                        }
                        else
                        {
                            diffDays = Convert.ToInt32((item.EventEnd.Date - item.EventStart.Date).TotalDays);
                            for (int i = 0; i <= diffDays; i++)
                            {
                                EventColorDates.Add(new System.Tuple<DateTime, bool>(item.EventStart.Date.AddDays(i), item.GlobalEvent));
                            }
                        }
                    }
                    // Today is always added with the global flag set, so the current day is
                    // coloured even with no events.
                    EventColorDates.Add(new System.Tuple<DateTime, bool>(DateTime.Now, true));
                    // The calendar only reads this list; callers must call setEventColorDate or
                    // setDeleteEventColorDate afterwards to repaint.
                    calendarView.EventColorDates = EventColorDates;
                }
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "Calendar Arctivity EventColorDates");
            }
        }
        private void mListView_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
           
        }
        //Opens the event selected in the list for editing
        private void mListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {

                // Marks the popup as editing an existing event, so Save and delete use the row at
                // itemclicked.
                inList = true;
                itemclicked = e.Position;
                listclickEvent = ViewModel.AvailabilityEventList[e.Position].EventTitle;
                listClickDate = ViewModel.AvailabilityEventList[e.Position].EventStart;
                // The row's title, dates and global flag are copied into the static objVendorEvent
                // and into the date fields used by Save and the date picker.
                objVendorEvent = new VendorAvailability();
                objVendorEvent.EventTitle = ViewModel.AvailabilityEventList[e.Position].EventTitle;
                objVendorEvent.EventStart = ViewModel.AvailabilityEventList[e.Position].EventStart;
                objVendorEvent.EventEnd = ViewModel.AvailabilityEventList[e.Position].EventEnd;
                objVendorEvent.GlobalEvent = ViewModel.AvailabilityEventList[e.Position].GlobalEvent;
                startDate = objVendorEvent.EventStart;
                endDate = objVendorEvent.EventEnd;
                startDatepopup = objVendorEvent.EventStart;
                endDatepopup = objVendorEvent.EventEnd;
                GarvenoEvent = objVendorEvent.GlobalEvent;
                // Global events are read-only here: no popup opens, though the title is still
                // written into the last popup's text box.
                if (!GarvenoEvent)
                {
                    showEventPopup(objVendorEvent);
                }
                ed_popup.Text = objVendorEvent.EventTitle;

               
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "Calendar Arctivity ListItemClick");
            }
        }
        //Function to show the Popup, this popup will be there to edit the selected event and dates
        private void showEventPopup(VendorAvailability objVendorEvent)
        {
            try
            {
                // A new dialog view is built on every call, and the popup fields are re-pointed to
                // it, so handlers always act on the latest popup.
                eventId = objVendorEvent.AvailabilityId;
                builder = new AndroidX.AppCompat.App.AlertDialog.Builder(this, Resource.Style.AvailabilityTheme);
                View view = LayoutInflater.Inflate(Resource.Layout.Popup, null);
                builder.SetView(view);
                Dialog popupDialog = new Dialog(this);
                popupDialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
                popupDialog.SetCanceledOnTouchOutside(false);

                var btnSave = view.FindViewById<Button>(Resource.Id.bt_save);
                var btnCancel = view.FindViewById<Button>(Resource.Id.bt_cancel);
                bt_delete = view.FindViewById<Button>(Resource.Id.bt_delete);
                tx_start = view.FindViewById<TextView>(Resource.Id.tx_dateDisplayStart);
                tx_end = view.FindViewById<TextView>(Resource.Id.tx_dateDisplayEnd);
                ed_popup = view.FindViewById<EditText>(Resource.Id.ed_title);
                start_validation = view.FindViewById<TextView>(Resource.Id.start_empty_validation);
                end_validation = view.FindViewById<TextView>(Resource.Id.end_empty_validation);
                start_validation.Visibility = ViewStates.Gone;
                end_validation.Visibility = ViewStates.Gone;
                bt_delete.Visibility = ViewStates.Visible;
                _dateDisplayStart = view.FindViewById<TextView>(Resource.Id.tx_dateDisplayStart);
                //Set the Start date and End Date Select Button so that when you press Button Datepicker is visible to select the Date
                _dateSelectButtonStart = view.FindViewById<ImageView>(Resource.Id.popup_start_calendar);
                _dateSelectButtonStart.Click += DateSelect_Start;
                _dateDisplayEnd = view.FindViewById<TextView>(Resource.Id.tx_dateDisplayEnd);
                _dateSelectButtonEnd = view.FindViewById<ImageView>(Resource.Id.popup_end_calendar);
                _dateSelectButtonEnd.Click += DateSelect_End;
                //Save Button, it is Clickable and when pressed validates the Dates and title and saving it.
                btnSave.Click += SaveChanges;
                //Cancel Button when clicked closes the popup.
                btnCancel.Click += CancelChanges;
                //Deletes the event when clicked
                bt_delete.Click += deleteListItem;

                // Dates are shown day-first as dd/MM/yyyy, the same format the date picker
                // callbacks write.
                tx_start.Text = objVendorEvent.EventStart.ToString("dd/MM/yyyy");
                tx_end.Text = objVendorEvent.EventEnd.ToString("dd/MM/yyyy");
                alert = builder.Create();
                alert.Show();
                alertOpen = true;
                // On devices detected as tablets, the dialog window is sized in pixels: 600×600
                // when the isTablet resource is true, otherwise 1200×1200.
                if (Common.IsTablet(this))
                {
                    if (this.Resources.GetBoolean(Resource.Boolean.isTablet))
                        alert.Window.SetLayout(600, 600);
                    else
                        alert.Window.SetLayout(1200, 1200);
                }
                formatterdate = newdatetime;
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "Calendar Arctivity ShowEventPopup");
            }



        }
        //Delete an event when Trash icon is selected
        private void deleteListItem(object sender, EventArgs e)
        {
            try
            {
                AlertDialog.Builder confirmDelete = new AlertDialog.Builder(this);
                confirmDelete.SetTitle(Resource.String.Warning);
                confirmDelete.SetMessage(Resource.String.CalenderAlertMsg);
                confirmDelete.SetPositiveButton(Resource.String.btYes, (senderAlert, args) =>
                {
                    ViewModel.DeleteEventCommand.Execute(ViewModel.AvailabilityEventList[itemclicked].AvailabilityId);
                    alert.Dismiss();
                });
                confirmDelete.SetNegativeButton(Resource.String.btNo, (senderAlert, args) =>
                {
                    return;
                });
                Dialog dialog = confirmDelete.Create();
                dialog.Show();

            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "Calendar Activity deleteListItem");
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            // The custom back arrow is set only on API levels above Jelly Bean MR1.
            if (Common.currentapiVersion > BuildVersionCodes.JellyBeanMr1)
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.back);

            MenuInflater.Inflate(Resource.Menu.MainMenu, menu);
            return base.OnCreateOptionsMenu(menu);
        }
        //Whenever an item is clicked in the Options menu, this method is invoked
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home closes the screen, refresh reloads events from the view model and redraws the
            // calendar, and add opens a new-event popup for today.
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    break;
                case Resource.Id.refresh_option:
                    ViewModel.RetrieveEventListCommand.Execute(null);
                    calendarView.RefreshCommand();

                    break;
                case Resource.Id.action_add:
                    CalendarPopUp();
                    break;

            }


            return base.OnOptionsItemSelected(item);
        }
        //Method invoked when the Date is Sedlected in the calendar
        public void onDateSelected(Java.Util.Date date)
        {
            try
            {
                inList = false;
                Java.Text.SimpleDateFormat formatter = new Java.Text.SimpleDateFormat("dd/MM/yyyy");
                newdatetime = date;

                VendorAvailability objVendorEvent = new VendorAvailability();
                objVendorEvent.EventTitle = "";
                // Java Date's year counts from 1900 and its month from 0, so both are shifted;
                // month 0 becomes 1 for DateTime.
                objVendorEvent.EventStart = new DateTime(newdatetime.Year + 1900, newdatetime.Month + 1, newdatetime.GetDate());
                objVendorEvent.EventEnd = new DateTime(newdatetime.Year + 1900, newdatetime.Month + 1, newdatetime.GetDate());
                // The popup opens before the date fields are set; this is harmless because its
                // handlers read startDate and endDate only when clicked.
                showEventPopup(objVendorEvent);
                startDate = objVendorEvent.EventStart;
                endDate = objVendorEvent.EventEnd;
                startDatepopup = objVendorEvent.EventStart;
                endDatepopup = objVendorEvent.EventStart;

                DateTime oneYearFromNow = DateTime.Now;
                oneYearFromNow = oneYearFromNow.AddYears(1);


                bt_delete.Visibility = ViewStates.Gone;

                // A start date more than a year after now is flagged at once on both fields with
                // the translated year-limit messages, before the user edits anything.
                if (oneYearFromNow < startDatepopup)
                {
                    tx_end.SetBackgroundResource(Resource.Drawable.edit_textgeneric_check);
                    end_validation.Text = "* " + TranslationManager.Translate(AvailabilityErrorMsgs.EndDateYearErrorMsg, cultureInfo);
                    saveEndValidation = false;

                    tx_start.SetBackgroundResource(Resource.Drawable.edit_textgeneric_check);
                    start_validation.Text = "* " + TranslationManager.Translate(AvailabilityErrorMsgs.StartDateYearErrorMsg, cultureInfo);
                    startdate_validation = false;
                    start_validation.Visibility = ViewStates.Visible;
                    end_validation.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "Calendar Activity onDateSelected");
            }
        }

        public void onMonthChanged(Java.Util.Date date)
        {
            // Shows the new month as a short toast, such as the abbreviated month name followed by
            // the year.
            SimpleDateFormat formatter = new SimpleDateFormat("MMM-yyyy");
            Toast.MakeText(this, formatter.Format(date), ToastLength.Short).Show();
        }

        private void CalendarPopUp()
        {
            // Sends today's date through onDateSelected, so the add action behaves like tapping
            // today in the calendar.
            try
            {
                Java.Util.Calendar cal = Java.Util.Calendar.Instance;
                Java.Util.Date dt = cal.Time;
                onDateSelected(dt);
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "Calendar Activity calendarPopup Actionbar");
            }
        }

        //Date Select for the Start date implemented
        private void DateSelect_Start(object sender, EventArgs eventArgs)
        {
            try
            {
                // The picker's callback runs after OnDateSet has already set the static
                // selectedDate, so startDatepopup gets the picked date. It then asks the view
                // model to validate the new range with AvailabilityId -1.
                DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime time)
                    {
                        _dateDisplayStart.Text = time.Date.ToString("dd/MM/yyyy");
                        startDatepopup = selectedDate;
                        startDate = time;
                        ViewModel.ValidateDatesCommand.Execute(new VendorAvailability { EventStart = startDate, EventEnd = endDate ,AvailabilityId=-1});
                    });
                frag.Show(FragmentManager, DatePickerFragment.TAG);
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "Calendar Activity DateSelected start");
            }
        }
        //Date Select for the End date implemented
        private void DateSelect_End(object sender, EventArgs eventArgs)
        {
            try
            {
                // Same flow as the start picker, but it updates the end label and endDate; the
                // picker itself still opens on startDatepopup.
                DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime time)
                {
                    tx_end.Text = time.Date.ToString("dd/MM/yyyy");
                    endDatepopup = selectedDate;
                    endDate = time;

                    ViewModel.ValidateDatesCommand.Execute(new VendorAvailability { EventStart = startDate, EventEnd = endDate ,AvailabilityId=-1});
                });
                frag.Show(FragmentManager, DatePickerFragment.TAG);
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "Calendar Activity dateSelected end");
            }
        }


        //The Save button in the popup validates the event and saves it through the view model
        private void SaveChanges(object sender, EventArgs e)
        {
            try
            {
                // Editing sends the stored row's AvailabilityId and recolours immediately. A new
                // event sends -1 and waits for the view model's property changes to refresh.
                if(inList == true)
                {
                    ViewModel.ValidateSaveCommand.Execute(new VendorAvailability { AvailabilityId = ViewModel.AvailabilityEventList[itemclicked].AvailabilityId, EventTitle = ed_popup.Text, EventStart = startDate, EventEnd = endDate });
                    getEventColorDates();
                    calendarView.setDeleteEventColorDate();
                }
                else
                {
                    ViewModel.ValidateSaveCommand.Execute(new VendorAvailability { AvailabilityId = -1, EventTitle = ed_popup.Text, EventStart = startDate, EventEnd = endDate });
                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "Calendar Activity save changes");
            }
        }

        /// <summary>
        /// Closes the popup without saving; entered values stay in the fields until the next popup
        /// overwrites them.
        /// </summary>
        private void CancelChanges(object sender, EventArgs e)
        {
            alert.Dismiss();

        }
        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        /// <summary>
        /// Date picker dialog that passes the chosen day to a callback supplied through
        /// NewInstance.
        /// </summary>
        public class DatePickerFragment : DialogFragment, IOnDateSetListener
        {
            public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();
            /// <summary>
            /// A no-op default means OnDateSet can invoke the handler even when the fragment was
            /// not made through NewInstance.
            /// </summary>
            Action<DateTime> _dateSelectedHandler = delegate { };

            public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected)
            {
                DatePickerFragment frag = new DatePickerFragment();
                frag._dateSelectedHandler = onDateSelected;
                return frag;
            }

            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                currently = DateTime.Now;
                pickerDate = startDatepopup;
                // DatePickerDialog months are zero-based, so month 3 in DateTime opens as 2 here;
                // the dialog always starts on the static startDatepopup.
                DatePickerDialog dialog = new DatePickerDialog(Activity, this, pickerDate.Year, pickerDate.Month - 1, pickerDate.Day);

                return dialog;
            }

            public void OnDateSet(Android.Widget.DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                try
                {
                    // The zero-based month is shifted back by one, and the result is stored in the
                    // static selectedDate before the callback runs.
                    selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
                    Log.Debug(TAG, selectedDate.ToLongDateString());
                    _dateSelectedHandler(selectedDate);
                }
                catch (Exception e)
                {
                    Common.ErrorLogger(e, "Calendar Activity ondateSet");
                }

            }
        }
        /// <summary>
        /// Paints each day cell it decorates with a random fully opaque colour, each RGB channel
        /// drawn from 0 to 255.
        /// </summary>
        private class ColorDecorator : DayDecorator
        {
            public void decorate(DayView cell)
            {
                try
                {
                    Java.Util.Random rnd = new Java.Util.Random();
                    Android.Graphics.Color color = Android.Graphics.Color.Argb(255, rnd.NextInt(256), rnd.NextInt(256), rnd.NextInt(256));
                    cell.SetBackgroundColor(color);
                }
                catch (Exception e)
                {
                    Common.ErrorLogger(e, "Calendar Activity ColorDecorator decorate");
                }
            }
        }
    }




}
