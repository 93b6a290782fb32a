/*
 * Shows one task's details in an activity with three action-bar tabs (detail, instructions,
 * contact), each of which makes one of three layouts visible. OnCreate builds the tabs, finds the
 * views and subscribes to the view model's PropertyChanged. TaskDetailView_PropertyChanged then
 * updates the title, the accept/reject controls, the days-left colour, the loading dialog and the
 * progress values as the view model changes. Accept and reject write shared state in
 * DroidConstants and Common before running the view model's commands, and reject asks for
 * confirmation first. The selected tab, job name and loading state are carried across activity
 * recreation in the saved-state bundle.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.Models;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using Android.Locations;
using BRIRENEX.Mobile.Core.Models;
using Android.Provider;
using Android.Net.Wifi;
using BRIRENEX.Mobile.UI.Droid.Views.Frags;
using Android.Graphics.Drawables;
using Android.Text.Method;
using System.Text;
using MvvmCross.Plugin.Messenger;
using BRIRENEX.Mobile.Services;
using Android.Webkit;
using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Interfaces;
using MvvmCross;
using System.Globalization;
using Android.Content.PM;
using CustomViewPageIndicator;
namespace BRIRENEX.Mobile.UI.Droid.Views
{
    /// <summary>
    /// Task detail activity that shos the detail of a particular Task
    /// </summary>
    [Activity(Label = "Task Details", NoHistory = false, Icon = "@drawable/icon", Theme = "@style/StyledIndicatorsDetail", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class TaskDetailView : MvxFragmentActivity
    {
        #region Private Members

        /// <summary>
        /// Detail layout
        /// </summary>
        private LinearLayout _DetailLayout;

        /// <summary>
        /// Instruction layout
        /// </summary>
        private LinearLayout _InstructionLayout;

        /// <summary>
        /// Contact layout
        /// </summary>
        private LinearLayout _ContactLayout;

        /// <summary>
        /// Datetimeview backgroung color layout
        /// </summary>
        private LinearLayout _linearLayoutDaysLeft;

        /// <summary>
        /// Calender view layout
        /// </summary>
        private LinearLayout _linearLayoutCalender;

        /// <summary>
        /// Selected tab member
        /// </summary>
        private int _SelectedTab;

        /// <summary>
        /// Job variable holds the Job Name
        /// </summary>
        private string jobName;

        /// <summary>
        /// Remaining days text view
        /// </summary>
        private TextView TxtDateLeft;

        /// <summary>
        /// Network Handler member
        /// </summary>
        private NetworkHandler _Network = new NetworkHandler();

        /// <summary>
        /// isLoadingState holds the ViewModel's isLoading state
        /// </summary>
        private bool isLoadingState;

        /// <summary>
        /// Menu member variable
        /// </summary>
        private IMenu _Menu;

        /// <summary>
        /// Is the menu should show or not
        /// </summary>
        private bool _IsMenuVisible;

        /// <summary>
        /// Confirmation alertdialog builder
        /// </summary>
        private AlertDialog.Builder rejectConfirmBuilder;

        /// <summary>
        /// Network available should be true/false
        /// </summary>
        private bool IsNetworkAvailable;

        /// <summary>
        /// ProgressDialog for showing progress
        /// </summary>
        private ProgressDialog progressDialog;
        #endregion

        /// <summary>
        /// Get the ViewModel
        /// </summary>
        public new TaskDetailViewModel ViewModel
        {
            // Casts the base view model, so it returns null when none is attached and throws
            // InvalidCastException if the activity was bound to a view model of another type.
            get { return (TaskDetailViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
        TabPageIndicator pageIndicator;
        /// <summary>
        /// These progress views are found in OnCreate and start invisible. The
        /// IsProgressbarAvailable branch updates their values but leaves them invisible.
        /// </summary>
        public ProgressBar progressBarTask;
        public TextView progressBarText;
        public TextView test_segment;
        public RelativeLayout relativeLayout_segment;
        /// <summary>
        /// OnCreate - Called when activity is created
        /// </summary>
        /// <param name="bundle">Bundle value</param>
        protected override void OnCreate(Bundle bundle)
        {
            // On phones the orientation is forced to portrait before anything else runs. Tablets
            // skip this call, although the Activity attribute also requests portrait.
            if (!Common.IsTablet(this))
                this.RequestedOrientation = ScreenOrientation.Portrait;

            // Any exception during setup is logged and swallowed, so a failure leaves the activity
            // open with only the views configured up to that point.
            try
            {
              
                // base.OnCreate must run first and the layout must be set before any FindViewById
                // call, otherwise every lookup below returns null.
                base.OnCreate(bundle);
                SetContentView(Resource.Layout.TaskDetailView);

                string strDetailLabel = string.Format(GetString(Resource.String.label_detail));
                string strInstructionsLabel = string.Format(GetString(Resource.String.label_instructions));
                string strContactLabel = string.Format(GetString(Resource.String.label_contact));

                // Clears the shared busy flag each time this screen is created.
                DroidConstants.IsBusy = false;
                this.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
                this.ActionBar.SetIcon(Resource.Drawable.icon);
                // The same orange background, icon and white title are applied again in OnResume
                // each time the activity returns to the foreground.
                this.ActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#f78a15")));
                // The platform action bar title view has no public id, so it is looked up by name;
                // where it is not found (a Toolbar-based action bar) its colour is left as it is.
                int titleId = this.Resources.GetIdentifier("action_bar_title", "id", "android");
                TextView actionBarTitleTextView = (TextView)this.FindViewById(titleId);
                actionBarTitleTextView?.SetTextColor(Color.White);

                if (Common.currentapiVersion > BuildVersionCodes.JellyBeanMr1)
                {
                    this.ActionBar.SetHomeAsUpIndicator(Resource.Drawable.backarrow);
                }

                //Message to update Screens
                ViewModel.PropertyChanged += TaskDetailView_PropertyChanged;
                // UpdatebackgroudResource toggles and recolours these layouts, so they must be
                // assigned before it is called below.
                _DetailLayout = FindViewById<LinearLayout>(Resource.Id.linearLayout_AppriseLname);
                _linearLayoutCalender = FindViewById<LinearLayout>(Resource.Id.linearLayout_Calender);
                _linearLayoutDaysLeft = FindViewById<LinearLayout>(Resource.Id.linearLayout_DaysLeft);

                //Updates the Remaining date color logic
                _linearLayoutDaysLeft.SetBackgroundResource(Resource.Drawable.gradient_days_left_red);

                //If task is NOT null, Update the properties
                if (ViewModel != null && ViewModel.Task != null)
                {
                    // If the view model already holds a task, the days-left colour and visibility
                    // are set now. Otherwise they wait for the Task property change, and the red
                    // drawable set just above stays as the default.
                    UpdatebackgroudResource(ViewModel);
                }

                // The instruction and contact layouts must be found before the tabs are added,
                // because each tab handler sets the visibility of all three layouts.
                _InstructionLayout = FindViewById<LinearLayout>(Resource.Id.linearLayout_Instruction);
                _ContactLayout = FindViewById<LinearLayout>(Resource.Id.linearLayout_Contact);
                TxtDateLeft = FindViewById<TextView>(Resource.Id.txtDateLeft);

                //Action bar configurations
                ActionBar.Tab tab = this.ActionBar.NewTab();
                tab.SetText(strDetailLabel);
                // Each handler sets _SelectedTab to its tab's position (0 detail, 1 instructions,
                // 2 contact), and exactly one layout is visible after any handler runs. The same
                // indices are saved in OnSaveInstanceState and reselected in
                // OnRestoreInstanceState.
                tab.TabSelected += (sender, args) =>
                {
                    _SelectedTab = 0;
                    _DetailLayout.Visibility = ViewStates.Visible;
                    _InstructionLayout.Visibility = ViewStates.Gone;
                    _ContactLayout.Visibility = ViewStates.Gone;
                };
                // Adding the first tab to an empty tab bar selects it, which fires this handler
                // and shows the detail layout at start-up.
                this.ActionBar.AddTab(tab);

                tab = this.ActionBar.NewTab();
                tab.SetText(strInstructionsLabel);
                tab.TabSelected += (sender, args) =>
                {
                    _SelectedTab = 1;
                    _InstructionLayout.Visibility = ViewStates.Visible;
                    _DetailLayout.Visibility = ViewStates.Gone;
                    _ContactLayout.Visibility = ViewStates.Gone;
                };
                this.ActionBar.AddTab(tab);


                tab = this.ActionBar.NewTab();
                tab.SetText(strContactLabel);
                tab.TabSelected += (sender, args) =>
                {
                    _SelectedTab = 2;
                    _ContactLayout.Visibility = ViewStates.Visible;
                    _DetailLayout.Visibility = ViewStates.Gone;
                    _InstructionLayout.Visibility = ViewStates.Gone;
                };
                this.ActionBar.AddTab(tab);

                var set = this.CreateBindingSet<TaskDetailView, TaskDetailViewModel>();

                // On phones, if the view model is already loading when the activity is created or
                // recreated, the progress dialog opens straight away. The IsLoading change that
                // would normally open it may have fired before this handler was attached.
                if (!Common.IsTablet(this) && ViewModel != null && ViewModel.IsLoading == true)
                {
                    ShowProgressLoading();
                }
                set.Apply();

                //Added for portrait orientation
                if (Common.IsRejectConfirmPopupShow && !IsTablet(this))
                {
                    // On phones, the reject confirmation is reopened when the shared flag says it
                    // was showing, so a recreated activity shows the dialog again. The dialog's
                    // buttons and its dismiss listener clear the flag.
                    btnReject_Click();
                }

                ImageView accept_button = FindViewById<ImageView>(Resource.Id.acceptButton);
                ImageView reject_button = FindViewById<ImageView>(Resource.Id.rejectButton);

                // Both image buttons go through small wrappers to the same methods the rest of the
                // class uses, so a tap on reject always passes through the confirmation dialog.
                accept_button.Click += HandleAcceptTask;
                reject_button.Click += HandleRejectTask;

                WebView DescriptionWebview = FindViewById<WebView>(Resource.Id.DiscriptionWebview);
                DescriptionWebview.SetBackgroundColor(Color.Transparent);

                TextView txtDetailsTitle = FindViewById<TextView>(Resource.Id.txtDetailsTitle);
                TextView detail_Address = FindViewById<TextView>(Resource.Id.detail_Address);
                // Setting Selected lets single-line text views that use marquee ellipsizing
                // scroll. Whether they scroll depends on the layout's ellipsize settings.
                txtDetailsTitle.Selected = true;
                detail_Address.Selected = true;
                progressBarTask = FindViewById<ProgressBar>(Resource.Id.progress);
                progressBarText = FindViewById<TextView>(Resource.Id.progressbar_txt);
                test_segment = FindViewById<TextView>(Resource.Id.test_segment);
                relativeLayout_segment = FindViewById<RelativeLayout>(Resource.Id.relativeLayout_segment);
                // All four progress views start invisible, and nothing in this class makes them
                // visible again.
                progressBarText.Visibility = ViewStates.Invisible;
                progressBarTask.Visibility = ViewStates.Invisible;
                test_segment.Visibility = ViewStates.Invisible;
                relativeLayout_segment.Visibility = ViewStates.Invisible;
                var currentDisplay = WindowManager.DefaultDisplay;
                var currentHeight = currentDisplay.Height;
                var currentWidth = currentDisplay.Width;
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "TaskDetailView_OnCreate");
            }
        }
        private void HandleAcceptTask(object sender, EventArgs e)
        {
            btnAccept_Click();
        }
        private void HandleRejectTask(object sender, EventArgs e)
        {
            btnReject_Click();
        }

        /// <summary>
        /// TaskDetailView Propertychanged - Called when any property changed from Core ModelView
        /// </summary>
        /// <param name="sender">Corresponding PropertyChanged object</param>
        /// <param name="e">PropertyChanged EventArgs</param>
        private void TaskDetailView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // The branches below assume a view model is attached. The Task and
                // IsProgressbarAvailable branches also assume its Task is non-null, and any
                // exception is logged by the catch.
                var tdvm = this.ViewModel;
                if (e.PropertyName == "Task")
                {
                    // The job name is cached so that OnSaveInstanceState can store it and
                    // OnRestoreInstanceState can put it back as the title.
                    this.ActionBar.Title = tdvm.Task.JobName;
                    jobName = tdvm.Task.JobName;
                    // Emergency tasks hide the accept/reject buttons and collapse their bar and
                    // border line (Gone, so they take no space). Any other status shows all four
                    // again, so switching tasks in either direction resets them.
                    if (tdvm.Task.StatusId == (int)Status.Emergency)
                    {
                        FindViewById<ImageView>(Resource.Id.acceptButton).Visibility = ViewStates.Invisible;
                        FindViewById<ImageView>(Resource.Id.rejectButton).Visibility = ViewStates.Invisible;
                        FindViewById<RelativeLayout>(Resource.Id.detail_accecpt_reject_layout).Visibility = ViewStates.Gone;
                        FindViewById<View>(Resource.Id.detail_accecpt_reject_border_line).Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        FindViewById<ImageView>(Resource.Id.acceptButton).Visibility = ViewStates.Visible;
                        FindViewById<ImageView>(Resource.Id.rejectButton).Visibility = ViewStates.Visible;
                        FindViewById<RelativeLayout>(Resource.Id.detail_accecpt_reject_layout).Visibility = ViewStates.Visible;
                        FindViewById<View>(Resource.Id.detail_accecpt_reject_border_line).Visibility = ViewStates.Visible;
                    }
                    UpdatebackgroudResource(tdvm);
                }
                else if (e.PropertyName == "IsAppRateShowPopup")
                {
                    // Only phones set the rate-popup flag; on tablets this change has no effect
                    // here.
                    if (!Common.IsTablet(this))
                    {
                        Common.IsRatePopupShow = true;
                    }
                }
                else if (e.PropertyName == "IsLoading")
                {
                    // When loading starts, a new progress dialog opens. When it stops, the network
                    // flag is refreshed, the accept/reject buttons are set from it, and then the
                    // dialog is dismissed.
                    if (tdvm.IsLoading)
                    {
                        ShowProgressLoading();
                    }
                    else
                    {
                        CheckForNetwork(delegate (bool res) { IsNetworkAvailable = res; }, delegate (Exception err) { IsNetworkAvailable = false; });
                         
                            // With no network both buttons become Invisible (their space is kept).
                            // The emergency branch's collapsed bar is not undone here, so for an
                            // emergency task making the buttons Visible still leaves them hidden
                            // inside a Gone parent.
                            if (!IsNetworkAvailable)
                            {
                            FindViewById<ImageView>(Resource.Id.acceptButton).Visibility = ViewStates.Invisible;
                            FindViewById<ImageView>(Resource.Id.rejectButton).Visibility = ViewStates.Invisible;
                            }
                            else
                            {
                            FindViewById<ImageView>(Resource.Id.acceptButton).Visibility = ViewStates.Visible;
                            FindViewById<ImageView>(Resource.Id.rejectButton).Visibility = ViewStates.Visible;
                        }
                        StopProgressLoading();
                    }
                }

                else if (e.PropertyName == "IsProgressbarAvailable")
                {
                    // TaskProgress is treated as a fraction. For example 0.456 becomes 45.6, and
                    // the int casts truncate it to 45, so the bar gets 45 and the label reads
                    // "45%".
                    float prog = tdvm.Task.TaskProgress;
                    prog = prog * 100;
                    progressBarTask.Visibility = ViewStates.Invisible;
                    progressBarText.Visibility = ViewStates.Invisible;
                    test_segment.Visibility = ViewStates.Invisible;
                    relativeLayout_segment.Visibility = ViewStates.Invisible;
                    progressBarTask.Progress = (int)prog;
                    progressBarText.Text = (int)prog + "%";
                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "TaskDetailView_TaskDetailView_PropertyChanged");
            }
        }

        /// <summary>
        /// To color the Days left
        /// </summary>
        /// <param name="tdvm">ViewModel of TaskDetail</param>
        private void UpdatebackgroudResource(TaskDetailViewModel tdvm)
        {
            // DateTime.MinValue marks a task with no planned end. Both the days-left and calendar
            // views are collapsed and no colour is chosen.
            DateTime plannedEndDate = tdvm.Task.PlannedEndDate;
            if (plannedEndDate == DateTime.MinValue)
            {
                _linearLayoutDaysLeft.Visibility = ViewStates.Gone;
                _linearLayoutCalender.Visibility = ViewStates.Gone;
                return;

            }
            else
            {
                _linearLayoutDaysLeft.Visibility = ViewStates.Visible;
                _linearLayoutCalender.Visibility = ViewStates.Visible;
            }

            int dateLeft;
            // Both sides are converted to UTC so the gap is measured on one clock. ToUniversalTime
            // treats an Unspecified-kind value as local time.
            TimeSpan endDateTimeLeft = plannedEndDate.ToUniversalTime() - DateTime.Now.ToUniversalTime();
            double totalDaysLeft = endDateTimeLeft.TotalDays;
            // Positive gaps round up and the rest round down, so any part of a day counts as a
            // whole day: 1.2 days gives 2, 0.3 gives 1, exactly 0 gives 0 and -0.5 gives -1.
            dateLeft = (totalDaysLeft > 0 ? (int)Math.Ceiling(totalDaysLeft) : (int)Math.Floor(totalDaysLeft));

            // Overdue values (below 0) use the inactive gradient, 0 or 1 uses orange, and 2 or
            // more uses red. With the example above, 2 is red, 1 and 0 are orange, and -1 is
            // inactive.
            if (dateLeft < 0)
            {
                _linearLayoutDaysLeft.SetBackgroundResource(Resource.Drawable.gradient_days_left_inactive);
            }
            else if (dateLeft >= 0 && dateLeft <= 1)
            {
                _linearLayoutDaysLeft.SetBackgroundResource(Resource.Drawable.gradient_days_left_orange);
            }
            else if (dateLeft > 1)
            {
                _linearLayoutDaysLeft.SetBackgroundResource(Resource.Drawable.gradient_days_left_red);

            }
            else
            {
                _linearLayoutDaysLeft.SetBackgroundResource(Resource.Drawable.gradient_days_left_red);
            }
        }

        /// <summary>
        /// To close or stop the loading page
        /// </summary>
        private void StopProgressLoading()
        {
            // The null check only covers the case where no dialog was ever shown. After dismissal
            // the field still points at the closed dialog.
            if (progressDialog != null)
                progressDialog.Dismiss();
        }

        /// <summary>
        /// To show the loading page
        /// </summary>
        private void ShowProgressLoading()
        {
            // A new dialog is created on every call and replaces the field, so StopProgressLoading
            // only reaches the most recent one.
            progressDialog = new ProgressDialog(this);
            progressDialog.Show();
            // Show runs the dialog's own creation first, so this custom layout replaces the
            // default progress content instead of being overwritten by it.
            progressDialog.SetContentView(Resource.Layout.progress_dialog);
            // The dialog is not cancelable, so the back key does not close it; only
            // StopProgressLoading does.
            progressDialog.SetCancelable(false);
        }

        /// <summary>
        /// Store the Instance State
        /// </summary>
        /// <param name="outState">bundle params</param>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            try
            {
                base.OnSaveInstanceState(outState);
                // If loading is in progress, the dialog is dismissed before the activity is torn
                // down and isLoadingState records that loading was under way.
                if (ViewModel.IsLoading)
                {
                    isLoadingState = true;
                    StopProgressLoading();
                }

                // The tab index is read from the action bar rather than from _SelectedTab. Both
                // hold the same value because each tab handler sets the field.
                outState.PutInt("_SelectedTab", this.ActionBar.SelectedNavigationIndex);
                outState.PutString("JobName", jobName);
                outState.PutBoolean("_isLoadingState", isLoadingState);
                // The menu flag is always stored as true, whatever its previous value.
                _IsMenuVisible = true;
                outState.PutBoolean("_IsMenuVisible", _IsMenuVisible);
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "TaskDetailView_OnSaveInstanceState");
            }
        }

        /// <summary>
        /// Restore the Instance State
        /// </summary>
        /// <param name="savedInstanceState">bundle params</param>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            try
            {
                // These keys must match the ones written in OnSaveInstanceState; a missing key
                // yields false, 0 or null.
                isLoadingState = savedInstanceState.GetBoolean("_isLoadingState");
                _IsMenuVisible = savedInstanceState.GetBoolean("_IsMenuVisible");
                if (ViewModel.IsLoading)
                {
                    isLoadingState = false;
                    ViewModel.IsLoading = true;
                }

                _SelectedTab = savedInstanceState.GetInt("_SelectedTab");
                jobName = savedInstanceState.GetString("JobName");
                this.ActionBar.Title = jobName;
                // The title is restored from the saved job name first. Selecting a tab other than
                // the current one then fires its TabSelected handler, which restores the matching
                // layout visibility.
                this.ActionBar.SetSelectedNavigationItem(_SelectedTab);
                base.OnRestoreInstanceState(savedInstanceState);
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "TaskDetailView_OnRestoreInstanceState");
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Repeats OnCreate's action-bar setup (tabs mode, icon, orange background, white
            // title) each time the activity comes back to the foreground.
            this.ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;
            this.ActionBar.SetIcon(Resource.Drawable.icon);
            this.ActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#f78a15")));
            int titleId = this.Resources.GetIdentifier("action_bar_title", "id", "android");
            TextView actionBarTitleTextView = (TextView)this.FindViewById(titleId);
            actionBarTitleTextView?.SetTextColor(Color.White);

        }

        /// <summary>
        /// InVoked when reject button is clicked
        /// </summary>
        private void btnReject_Click()
        {

            try
            {
                // The message is translated using the app's own language setting, not the device
                // locale. A language name that CultureInfo does not recognise throws, the catch
                // logs it, and no dialog appears.
                var languageDetail = Mvx.IoCProvider.Resolve<ILanguageDetail>();
                string lang = languageDetail.GetAppLanguage();

                var appCultureInfo = new CultureInfo(lang);

                rejectConfirmBuilder = new AlertDialog.Builder(this);
                rejectConfirmBuilder.SetTitle(Resource.String.taskdetailview_reject_alert_title);
                rejectConfirmBuilder.SetMessage(BaseViewModel<object>.TranslationManager.Translate("Do you want to reject this task?", appCultureInfo));

                // The flag is set before the dialog is shown, so OnCreate can reopen it if the
                // activity is recreated while it is visible.
                Common.IsRejectConfirmPopupShow = true;
                // The negative slot carries the OK label and performs the rejection. The positive
                // slot carries Cancel and only clears the flag.
                rejectConfirmBuilder.SetNegativeButton(Resource.String.ok_btn, delegate (object s, DialogClickEventArgs e)
                {
                    DroidConstants.isBackFromDetail = false;
                    DroidConstants.DroidRefreshCommand = true;

                    // A fresh StackHelper records the decision (IsAccept false) and the task in
                    // shared state before the command runs.
                    DroidConstants._StackHelper = new StackHelper();
                    DroidConstants._StackHelper.IsAccept = false;
                    DroidConstants._StackHelper._Task = ViewModel.Task;

                    Common.IsRejectConfirmPopupShow = false;
                    //To avoid nullpointer check whether command and task is null
                    if (ViewModel.Task != null)
                    {
                        ViewModel.RejectCommand.Execute(ViewModel.Task);
                    }
                    else
                    {
                        // When the task is null, a toast is shown instead of running the command.
                        // The shared StackHelper has already been given the null task at this
                        // point.
                        Toast.MakeText(this, "Network Error: when try to reject the task", ToastLength.Short).Show();

                    }
                });

                rejectConfirmBuilder.SetPositiveButton(Resource.String.cancel_btn, delegate (object s, DialogClickEventArgs e)
                {
                    Common.IsRejectConfirmPopupShow = false;
                });

                //create a ondismiss listener to set the false the popup showing bool
                rejectConfirmBuilder.SetOnDismissListener(new OnDismissListener(() =>
                {
                    // Any dismissal, including after either button, clears the flag and the shared
                    // Common._Task.
                    Common.IsRejectConfirmPopupShow = false;
                    Common._Task = null;
                }));

                rejectConfirmBuilder.Create().Show();
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "TaskDetailView_btnReject_Click");
            }
        }

        /// <summary>
        /// Invoked when accept button is clicked
        /// </summary>
        public void btnAccept_Click()
        {
            try
            {
                // Accept sets up the same shared state as reject, but with IsAccept true and
                // without a confirmation dialog.
                DroidConstants.isBackFromDetail = false;
                DroidConstants.DroidRefreshCommand = true;

                DroidConstants._StackHelper = new StackHelper();
                DroidConstants._StackHelper.IsAccept = true;

                DroidConstants._StackHelper._Task = ViewModel.Task;

                //To avoid nullpointer check whether command and task is null
                if (ViewModel.Task != null)
                {
                    // As with reject, a null task shows a toast instead of running the command.
                    ViewModel.AcceptCommand.Execute(ViewModel.Task);
                }
                else
                {
                    Toast.MakeText(this, "Network Error: when try to accept the task", ToastLength.Short).Show();

                }

            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "TaskDetailView_btnAccept_Click");
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Home is shown as an up button each time the menu is built. Clearing the menu first
            // keeps rebuilding from duplicating the single account item.
            this.ActionBar.SetDisplayShowHomeEnabled(true);
            this.ActionBar.SetDisplayHomeAsUpEnabled(true);
            menu.Clear();
            menu.Add(Menu.First, Resource.Id.action_settings, 1, string.Format(Android.App.Application.Context.GetString(Resource.String.menuview_account_label))).SetIcon(Resource.Mipmap.detailMenu).SetShowAsAction(ShowAsAction.Always);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                int id = item.ItemId;

                // Up goes through GoBackToMainView, which finishes only when the network flag is
                // true. The hardware back key goes through OnBackPressed instead.
                if (id == Android.Resource.Id.Home)
                {
                    Common.IsBackFromTaskDetail = true;

                    DroidConstants.isBackFromDetail = false;
                    GoBackToMainView();
                }
                if (id == Resource.Id.action_settings)
                {
                    // The account command gets null as its parameter.
                    ViewModel.AccountCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "TaskDetailView_OnOptionsItemSelected");
            }

            // Returns true for every item, so the base implementation never handles a selection.
            return true;
        }

        /// <summary>
        /// Wraps NetworkHandler.CheckNetwork and passes its boolean result or its exception to the
        /// matching callback.
        /// </summary>
        private async Task CheckForNetwork(Action<bool> SuccessAction, Action<Exception> ErrorAction)
        {
            await _Network.CheckNetwork(successResult =>
            {
                SuccessAction(successResult);
            },
            errorResult =>
            {
                ErrorAction(errorResult);
            });
        }

        /// <summary>
        /// Forwards an app-rate choice to the view model's command, and does nothing when no view
        /// model is attached.
        /// </summary>
        public void SetAppRateStatus(AppRateStausEnum enumAppRateStausEnum)
        {
            if (ViewModel != null)
            {
                ViewModel.AppRateCommand.Execute(enumAppRateStausEnum);
            }
        }

        public override void OnBackPressed()
        {
            // The base call runs first and then the shared flags are updated. IsBackFromTaskDetail
            // is set only when a task was loaded.
            base.OnBackPressed();

            DroidConstants.isBackFromDetail = false;
            if (ViewModel.Task != null)
            {
                Common.IsBackFromTaskDetail = true;
            }

        }

        private void GoBackToMainView()
        {
            // The activity finishes only when the network flag is true. Otherwise a no-internet
            // message is shown and the activity stays open.
            CheckForNetwork(delegate (bool res) { IsNetworkAvailable = res; }, delegate (Exception err) { IsNetworkAvailable = false; });
            // if Network is not available
            if (!IsNetworkAvailable)
            {
                Common.ShowErrorMessage(string.Format(GetString(Resource.String.no_internet_title)), string.Format(GetString(Resource.String.no_internet_message)));
            }
            else
            {
                this.Finish();
            }
        }

        private void RefreshListScreen()
        {
            // Publishes a CollectionChangedMessage, with this activity as sender, through the
            // messenger resolved from the IoC container, so subscribers can refresh.
            CollectionChangedMessage message = new CollectionChangedMessage(this);
            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);
        }

        public bool IsTablet(Context context)
        {
            var screenLayout = context.Resources.Configuration.ScreenLayout;
            // Masks the size bits of the screen layout, so large and xlarge screens (SizeLarge and
            // above) count as tablets and small and normal screens do not. Only the reject-dialog
            // reopen check in OnCreate uses this method; the other checks call Common.IsTablet.
            return (((int)screenLayout & (int)ScreenLayout.SizeMask) >= (int)ScreenLayout.SizeLarge);
        }

        /// <summary>
        /// Every override defers to the base class, so this client behaves like a plain
        /// WebViewClient.
        /// </summary>
        private class CustomWebViewClient : WebViewClient
        {


            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                return base.ShouldOverrideUrlLoading(view, url);
            }

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
            }
        }
    }
}
