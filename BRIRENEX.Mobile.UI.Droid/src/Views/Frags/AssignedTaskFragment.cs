/*
 * Shows the assigned task list in a swipe list bound to TaskViewModel. It supports pull to
 * refresh, swipe right to accept, swipe left to reject behind a confirmation dialog, and
 * action-bar items that differ between tablets and phones. OnCreateView inflates the layout,
 * builds the app rating and reject dialogs, wires the list and refresher events, and subscribes
 * HandlePropertyChangeEvent to the view model; OnDestroyView unsubscribes it. Changes to the view
 * model's IsLoading, IsNewListLoaded and IsAppRateShowPopup drive the busy overlay, refresher
 * spinners, empty-list text, the tablet's first detail and the rating dialog. Much state is shared
 * through static fields of Common and DroidConstants and through the static _menu,
 * OrientationPopup and DismissPopup, so dialog and menu state carries over when the view is
 * rebuilt.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using MvvmCross.IoC;

using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;

using AndroidHUD;
using Android.App;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.Plugin.WebBrowser.Platforms.Android;
using BRIRENEX.Mobile.Core.Models;
using Task = BRIRENEX.Mobile.Core.Models.Task;
using MvvmCross;
using BRIRENEX.Mobile.Core.ViewModels;
using Xamarin.Essentials;
using BRIRENEX.Mobile.Helpers;
using System.Globalization;
using BRIRENEX.Mobile.Interfaces;
using Android.Content;
using FortySevenDeg.SwipeListView;

namespace BRIRENEX.Mobile.UI.Droid.Views.Frags
{
    /// <summary>
    /// Gives the Java-side class name under which Android finds this managed type, for example when
    /// it recreates the fragment.
    /// </summary>
    [Register("brirenex.mobile.ui.droid.views.frags.AssignedTaskFragment")]
    [MvxUnconventional]
    public class AssignedTaskFragment : MvxFragment
    {
        /// <summary>
        /// Row whose detail was last opened by a click. Together with Common._mClicked it stops a
        /// repeated click on the same row from opening the detail again, and on phones it
        /// alternates the offline error for that row.
        /// </summary>
        private int _openedPosition;

        private MvxSwipeListView mvxSwipeListView;

        // Empty list UI
        private TextView emptyTextView;

        // Empty refresher
        private SwipeRefreshLayout emptyListRefresher;

        // Swipe refresher
        private SwipeRefreshLayout refresher;
        /// <summary>
        /// Task count taken when scrolling stops, compared with the last visible position to tell
        /// that the end of the list is on screen.
        /// </summary>
        private int TotalTaskCount;
        /// <summary>
        /// Row chosen on a tablet, which the View and Reject menu items act on. -1 means no row is
        /// chosen, and those items then only show a toast. It is set to 0 when a new list opens its
        /// first row automatically.
        /// </summary>
        private int _clickedItemPosition = -1;

        /// <summary>
        /// Stays false for the first view. OnDetach sets it, and because the instance is retained
        /// it is still true when OnCreateView builds the view again after rotation.
        /// </summary>
        private bool isOrientationChanging;

        private int t = 1;
        private Android.App.Activity parentActivity;
        public static int listposition;
        private BRIRENEX.Mobile.Core.Models.Task _selectedTask;
        private Android.Widget.FrameLayout fragmentfocus;
        private Android.Widget.FrameLayout layoutLandscape;
        /// <summary>
        /// Static reference to the last tablet menu, used by ShowActionBarButtons and
        /// HideActionBarButtons. It is null until OnCreateOptionsMenu has run on a tablet, and
        /// every user checks for that.
        /// </summary>
        public static IMenu _menu;

        public bool setpopupflag;
        private bool isLoadingState;
        /// <summary>
        /// True while the rating dialog is open. Its buttons and dismiss listener clear it, and
        /// OnCreateView reads it to show the dialog again on the new activity.
        /// </summary>
        public static bool OrientationPopup;
        /// <summary>
        /// Set by the Rate and No buttons so that the dismiss listener that follows does not also
        /// record RemindMeLater.
        /// </summary>
        public static bool DismissPopup;
        /// <summary>
        /// Builder for the rating dialog. It is made again in every OnCreateView because it holds
        /// the current Context.
        /// </summary>
        AlertDialog.Builder builder;
        /// <summary>
        /// Builder for the reject confirmation. Its buttons are set again on every
        /// ShowRejectConfirmPopup call so that they capture the task being rejected.
        /// </summary>
        AlertDialog.Builder rejectConfirmBuilder;

        /// <summary>
        /// Gets or sets the current view model.
        /// </summary>
        /// <value>The current view model.</value>
        public TaskDetailViewModel CurrentViewModel
        {
            get; set;
        }

        private NetworkHandler _Network = new NetworkHandler();
        private bool IsNetworkAvailable;

        public static AssignedTaskFragment AssignedTaskFragmentStatic
        {
            get;
            set;
        }

        /// <summary>
        /// RetainInstance keeps this instance and its fields across a configuration change, so only
        /// the view is destroyed and recreated.
        /// </summary>
        public AssignedTaskFragment()
        {
            RetainInstance = true;
        }

        /// <summary>
        /// Casts the base view model; binding a view model of another type makes this getter throw
        /// InvalidCastException.
        /// </summary>
        public new TaskViewModel ViewModel
        {
            get => (TaskViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        /// <summary>
        /// Without HasOptionsMenu, Android would not call OnCreateOptionsMenu or
        /// OnOptionsItemSelected for this fragment.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        /// <summary>
        /// Forwards NetworkHandler.CheckNetwork's success flag and error to the caller's actions.
        /// The callers in this class do not await it; they read IsNetworkAvailable, which their
        /// callbacks set.
        /// </summary>
        private async System.Threading.Tasks.Task CheckForNetwork(Action<bool> SuccessAction, Action<Exception> ErrorAction)
        {
            await _Network.CheckNetwork((successResult) =>
            {
                SuccessAction(successResult);
            },
            (errorResult) =>
            {
                ErrorAction(errorResult);
            });
        }

        /// <summary>
        /// Tablets get View (accept) and Reject items, and phones get Refresh and Account items. On
        /// tablets both items are hidden when offline, when the account view is open during a
        /// rotation, when the list is empty, or when no detail is loaded; otherwise
        /// ShowOrHideActionBarButtons decides from the loaded task's status.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (Common.IsTablet(Context))
            {
                CheckForNetwork((res) =>
                {
                    IsNetworkAvailable = res;
                }, (err) =>
                {
                    IsNetworkAvailable = false;
                });
                // The menu is cleared first so that rebuilding it, for example after invalidation,
                // does not add the same items twice.
                menu.Clear();
                // Add action buttons
                menu.Add(1, Resource.Id.itemView, 2,
                    String.Format(Android.App.Application.Context.GetString(Resource.String.View))).SetIcon(Resource.Drawable.ic_visibility)
                    .SetShowAsAction(ShowAsAction.Always);
                menu.Add(1, Resource.Id.itemReject, 3,
                    String.Format(Android.App.Application.Context.GetString(Resource.String.Reject))).SetIcon(Resource.Drawable.ic_error).SetShowAsAction(ShowAsAction.Always);

                // This holds whatever the CheckForNetwork callbacks above have stored by the time
                // this line runs.
                if (IsNetworkAvailable)
                {
                    if ((Common.orientationChange && Common.IsAccountViewOpen) || ((ViewModel.TaskList.Count == 0) || !Common.IsDetailLoaded))
                    {
                        menu.FindItem(Resource.Id.itemView).SetVisible(false);
                        menu.FindItem(Resource.Id.itemReject).SetVisible(false);
                    }
                    else
                    {
                        ShowOrHideActionBarButtons();
                    }
                }
                else
                {
                    menu.FindItem(Resource.Id.itemView).SetVisible(false);
                    menu.FindItem(Resource.Id.itemReject).SetVisible(false);
                }
                // Kept statically so that later events, such as a row click or a newly loaded
                // list, can toggle these items.
                _menu = menu;
            }
            else
            {
                menu.Clear();
                // Add action buttons
                menu.Add(1, Resource.Id.itemRefresh, 0,
                    String.Format(Android.App.Application.Context.GetString(Resource.String.Refresh))).SetIcon(Resource.Drawable.ic_refresh).SetShowAsAction(ShowAsAction.Always);
                menu.Add(1, Resource.Id.itemAccount, 1,
                    String.Format(Android.App.Application.Context.GetString(Resource.String.Account))).SetIcon(Resource.Drawable.ic_account).SetShowAsAction(ShowAsAction.Always);
            }
        }

        /// <summary>
        /// Does nothing when no detail task is loaded. An Emergency-status task hides View and
        /// Reject only while the new-task tab is active (Common.newClick); any other status shows
        /// them.
        /// </summary>
        private void ShowOrHideActionBarButtons()
        {
            if (Common._TaskDetailViewModel != null && Common._TaskDetailViewModel.Task!=null)
            {
                if ((Common._TaskDetailViewModel.Task != null) && (Common._TaskDetailViewModel.Task.StatusId == (int)Status.Emergency)) //For Open Task Case
                {
                    if (Common.newClick && (_menu!=null))
                    {
                        HideActionBarButtons();
                    }
                }
                else  //In case of Accepted Task
                {
                    if (_menu != null)
                    {
                        ShowActionBarButtons();
                    }
                }
            }
        }

        /// <summary>
        /// Handled item ids return true. An exception is logged and the call falls through to the
        /// base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Resource.Id.itemRefresh:
                        DroidConstants.isBackFromDetail = false;
                        // The IsLoading check keeps a second tap from starting another refresh.
                        // The overlay's 30-second timeout is a backstop, because
                        // HandlePropertyChangeEvent dismisses it when loading ends.
                        if (!ViewModel.IsLoading)
                        {
                            AndHUD.Shared.Show(Activity, String.Format(Android.App.Application.Context.GetString(Resource.String.PleaseWait)), -1, MaskType.Black, TimeSpan.FromSeconds(30), null, true);
                            RefreshScreen();
                        }
                        return true;
                    case Resource.Id.itemAccount:
                        DroidConstants.isBackFromDetail = false;
                        DroidConstants.IsBusy = false;

                        ViewModel.AccountCommand.Execute(null);
                        return true;
                    case Resource.Id.itemView:
                        DroidConstants.isBackFromDetail = false;
                        DroidConstants.DroidRefreshCommand = true;
                        // A fresh StackHelper marked IsAccept is set before accepting, because
                        // DroidConstants carries it to whatever handles the command's result.
                        DroidConstants._StackHelper = new StackHelper();
                        DroidConstants._StackHelper.IsAccept = true;
                        //Accept Task
                        if (_clickedItemPosition != -1)
                        {

                            AndHUD.Shared.Show(Context, String.Format(Android.App.Application.Context.GetString(Resource.String.PleaseWait)), -1, MaskType.Black, TimeSpan.FromSeconds(30), null, true);
                            //Used 30-sec timeout, because when app comes back from background the action button need not to be called twice
                            ViewModel.AcceptCommand.Execute(ViewModel.TaskList[_clickedItemPosition]);
                        }
                        else
                        {
                            Toast.MakeText(Context, Resource.String.AcceptRejectToast, ToastLength.Short).Show();
                        }
                        return true;
                    case Resource.Id.itemReject:
                        //Reject Task
                        if (_clickedItemPosition != -1)
                        {
                            // The task is stored in Common._Task so that OnCreateView can show the
                            // confirmation again if the view is rebuilt while it is open.
                            Common._Task = ViewModel.TaskList[_clickedItemPosition];
                            ShowRejectConfirmPopup(Common._Task);

                        }
                        else
                        {
                            Toast.MakeText(Context, Resource.String.RejectToast, ToastLength.Short).Show();
                        }
                        return true;
                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "AssignTaskFragment_OnOptionsItemSelected");
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// If FindItem returns null for an id, SetVisible throws; the exception is caught and
        /// logged, so the caller is not interrupted.
        /// </summary>
        private void HideActionBarButtons()
        {
            try
            {
                if (_menu != null)
                {
                    _menu.FindItem(Resource.Id.itemView).SetVisible(false);
                    _menu.FindItem(Resource.Id.itemReject).SetVisible(false);
                }
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "AssignTaskFragment_HideActionBarButtons");
            }
        }

        private void ShowActionBarButtons()
        {
            try
            {
                if (_menu != null)
                {
                    _menu.FindItem(Resource.Id.itemView).SetVisible(true);
                    _menu.FindItem(Resource.Id.itemReject).SetVisible(true);
                }
            }
            catch (Exception e)
            {
                Common.ErrorLogger(e, "AssignTaskFragment_ShowActionBarButtons");
            }
        }

        /// <summary>
        /// The busy overlay is shown before anything else. It is dismissed when loading ends or in
        /// OnDetach. A null container throws here, because its Context supplies the parent
        /// activity.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AndHUD.Shared.Show(Activity, String.Format(Android.App.Application.Context.GetString(Resource.String.PleaseWait)), -1, MaskType.Black, TimeSpan.FromSeconds(30), null, true);
            parentActivity = (Android.App.Activity)container.Context;

            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // Inflate the layout for this fragment
            View root = this.BindingInflate(Resource.Layout.fragment_tasks, null);

            // Set listview empty state
            emptyTextView = root.FindViewById<TextView>(Resource.Id.emptyTextView);

            //Set App Rating Alert
            try
            {
                // Rate is the negative button, Remind Later the neutral one and No the positive
                // one. Each records its choice through SetAppRateStatus and clears
                // OrientationPopup.
                builder = new AlertDialog.Builder(Context);
                builder.SetTitle(Resource.String.appRatePopupTitle);
                builder.SetMessage(Resource.String.appRatePopupMessage);

                builder.SetNegativeButton(Resource.String.Rate, (s, e) =>
                {
                    SetAppRateStatus(AppRateStausEnum.RateNow);
                    IMvxWebBrowserTask webBrowserTask = new MvxWebBrowserTask();
                    webBrowserTask.ShowWebPage("https://play.google.com/store/apps/details?id=garveno.brirenex.notification&hl=en");
                    OrientationPopup = false;
                    DismissPopup = true;
                });

                builder.SetNeutralButton(Resource.String.RemindLater, (s, e) =>
                {
                    SetAppRateStatus(AppRateStausEnum.RemindMeLater);
                    OrientationPopup = false;
                });

                builder.SetPositiveButton(Resource.String.No, (s, e) =>
                {
                    SetAppRateStatus(AppRateStausEnum.Never);
                    OrientationPopup = false;
                    DismissPopup = true;
                });

                // SdkInt above JellyBean means API 17 or later, where
                // AlertDialog.Builder.SetOnDismissListener exists. On older versions the dialog is
                // made non-cancelable instead, so only its buttons can close it.
                if (Build.VERSION.SdkInt > BuildVersionCodes.JellyBean)
                {
                    builder.SetOnDismissListener(new OnDismissListener(() =>
                    {
                        // A dismiss that did not come from Rate or No, such as back or an outside
                        // touch, is recorded as RemindMeLater.
                        if (!DismissPopup)
                        {
                            SetAppRateStatus(AppRateStausEnum.RemindMeLater);
                        }
                        OrientationPopup = false;
                    }));
                }
                else
                {
                    builder.SetCancelable(false);
                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "AssignTaskFragment_AppRating");
            }

            //Set Reject Confirmation Popup
            try
            {
                // CultureInfo throws for an unknown language name. The catch then logs it, and the
                // reject builder is not rebuilt by this call.
                ILanguageDetail service = Mvx.IoCProvider.Resolve<ILanguageDetail>();
                string app_language = service.GetAppLanguage();
                CultureInfo culture = new CultureInfo(app_language);

                rejectConfirmBuilder = new AlertDialog.Builder(Context);
                rejectConfirmBuilder.SetTitle(Resource.String.RejectTitle);
                rejectConfirmBuilder.SetMessage(BaseViewModel<object>.TranslationManager.Translate("Do you want to reject this task?", culture));

                if (Build.VERSION.SdkInt > BuildVersionCodes.JellyBean)
                {
                    // Dismissal clears the shared flag and task, so a later OnCreateView does not
                    // show the confirmation again.
                    rejectConfirmBuilder.SetOnDismissListener(new OnDismissListener(() =>
                    {
                        Common.IsRejectConfirmPopupShow = false;
                        Common._Task = null;
                    }));
                }
                else
                {
                    rejectConfirmBuilder.SetCancelable(false);
                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "AssignTaskFragment_Create Reject Confirmation Popup");
            }

            mvxSwipeListView = root.FindViewById<MvxSwipeListView>(Resource.Id.listView_frontview);

            // While the bound list has no items, the list shows the empty-state refresher, so pull
            // to refresh still works on an empty screen.
            mvxSwipeListView.EmptyView = root.FindViewById(Resource.Id.emptyRefresher);

            mvxSwipeListView.OnFrontViewClick += OnFrontViewClick;
            mvxSwipeListView.OnOpenedAction += OnOpenedAction;
            mvxSwipeListView.ScrollStateChanged += OnListViewScroll;
            mvxSwipeListView.IsPullEnabled += OnIsPullEnabled;

            InitializeMvxSwipeListView();

            // Set up swipe refresher
            refresher = root.FindViewById<SwipeRefreshLayout>(Resource.Id.refresher);
            refresher.SetColorScheme(Resource.Color.dodger_blue,
                Resource.Color.mediumseagreen,
                Resource.Color.dodger_blue,
                Resource.Color.mediumseagreen);
            // DroidConstants.IsBusy keeps a second pull from starting another refresh.
            // HandlePropertyChangeEvent clears it, and stops both spinners, when IsLoading turns
            // false.
            refresher.Refresh += delegate
            {
                if (!DroidConstants.IsBusy)
                {
                    DroidConstants.IsBusy = true;
                    RefreshScreen();
                }
            };

            // Set up empty list UI
            emptyListRefresher = root.FindViewById<SwipeRefreshLayout>(Resource.Id.emptyRefresher);
            emptyListRefresher.SetColorScheme(Resource.Color.dodger_blue,
                Resource.Color.mediumseagreen,
                Resource.Color.dodger_blue,
                Resource.Color.mediumseagreen);
            emptyListRefresher.Refresh += delegate
            {
                if (!DroidConstants.IsBusy)
                {
                    DroidConstants.IsBusy = true;
                    RefreshScreen();
                }
            };

            MvxFluentBindingDescriptionSet<AssignedTaskFragment, TaskViewModel> set;
            set = this.CreateBindingSet<AssignedTaskFragment, TaskViewModel>();
            set.Apply();

            // The handler is attached once the views it uses exist, because it touches the
            // refreshers, emptyTextView and the dialog builders; OnDestroyView detaches it.
            ViewModel.PropertyChanged += HandlePropertyChangeEvent;
            // A list that loaded before the handler was attached (the first load) is acted on now.
            if (ViewModel.IsNewListLoaded) HandlePropertyChangeEvent(ViewModel, new PropertyChangedEventArgs("IsNewListLoaded"));
            // Sets the empty-list text for the list as it is now, because no IsLoading change may
            // follow.
            ChangeEmptyValue();
            // Shows the reject confirmation again after the view is rebuilt, for the task saved in
            // Common._Task.
            if (Common.IsRejectConfirmPopupShow)
            {
                ShowRejectConfirmPopup(Common._Task);
            }
            // The rating dialog is shown again after a rotation if it was open when the fragment
            // was detached, from the builder made above for the new activity.
            if (isOrientationChanging && OrientationPopup)
            {
                builder.Create().Show();
                // Cleared so that the end of a load does not open a second rating dialog.
                Common.IsRatePopupShow = false;
            }
            return root;
        }

        public override void OnDestroyView()
        {
            // Detaching here matters because the instance is retained: without it the handler
            // would touch views of a destroyed layout and be attached twice after the next
            // OnCreateView.
            ViewModel.PropertyChanged -= HandlePropertyChangeEvent;
            base.OnDestroyView();
        }

        /// <summary>
        /// Needs OnCreateView to have run, because the builder is null before that.
        /// </summary>
        public void RatingPopup()
        {
            this.builder.Create().Show();
        }

        /// <summary>
        /// On tablets the active tab decides: newClick runs NewRefreshCommand, acceptClick runs
        /// AcceptRefreshCommand, and with neither set nothing runs. Phones always run
        /// NewRefreshCommand.
        /// </summary>
        public void RefreshScreen()
        {
            if (ViewModel != null)
            {
                if (Common.IsTablet(Context))
                {
                    if (Common.newClick)
                    {
                        ViewModel.NewRefreshCommand.Execute(null);
                    }
                    else if (Common.acceptClick)
                    {
                        ViewModel.AcceptRefreshCommand.Execute(null);
                    }                    
                }
                else
                {
                    ViewModel.NewRefreshCommand.Execute(null);
                }
            }
        }
        //AppRating
        public override void OnAttach(Android.App.Activity activity)
        {
            base.OnAttach(activity);
        }

        public override void OnDetach()
        {
            base.OnDetach();

            // The flag is set here and read in OnCreateView to tell a view made after rotation from
            // the first one.
            isOrientationChanging = true;
            // The overlay is kept while a reject confirmation is pending or a load is running;
            // otherwise it is dismissed along with the detached activity.
            if (!Common.IsRejectConfirmPopupShow && !ViewModel.IsLoading)
            {
                AndHUD.Shared.Dismiss(Activity);
            }
        }

        /// <summary>
        /// Runs on every view model property change. IsLoading updates the overlay, spinners, empty
        /// text and phone rating dialog; IsNewListLoaded opens or clears the tablet detail;
        /// IsAppRateShowPopup shows the rating dialog.
        /// </summary>
        void HandlePropertyChangeEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsLoading")
            {
                if (!ViewModel.IsLoading)
                {
                    // Loading has finished, so the busy flag and both spinners are reset, and the
                    // empty text can now be set because ChangeEmptyValue skips it while loading.
                    DroidConstants.IsBusy = false;
                    emptyListRefresher.Refreshing = false;
                    refresher.Refreshing = false;
                    ChangeEmptyValue();

                    //AppRating
                    if (!Common.IsTablet(Context) && Common.IsRatePopupShow)
                    {
                        OrientationPopup = true;
                        builder.Create().Show();
                        Common.IsRatePopupShow = false;
                        ViewModel.IsAppRateShowPopup = false;
                    }

                    AndHUD.Shared.Dismiss(Activity);
                }
                else
                {
                    // Shows the overlay again only if one exists but is hidden; when AndHUD has no
                    // current dialog, nothing is shown.
                    if (AndHUD.Shared.CurrentDialog != null && !AndHUD.Shared.CurrentDialog.IsShowing)
                    {
                        AndHUD.Shared.Show(Activity, String.Format(Android.App.Application.Context.GetString(Resource.String.PleaseWait)), -1, MaskType.Black, TimeSpan.FromSeconds(30), null, true);
                    }
                }
            }
            else if (e.PropertyName == "IsNewListLoaded" && ViewModel.TaskList.Count > 0)
            {
                if (Common.IsTablet(Context))
                {
                    // Resetting IsNewListLoaded makes this run once per load. Row 0 becomes the
                    // chosen row, so the View and Reject items act on the task whose detail has
                    // just opened.
                    if (ViewModel.IsNewListLoaded && Common.newClick)
                    {
                        Common.closeDrawer = false;
                        ViewModel.IsNewListLoaded = false;
                        _clickedItemPosition = 0;
                        ViewModel.ShowDetailCommand.Execute(ViewModel.TaskList[0]);
                        if (_menu != null)
                        {
                            ShowActionBarButtons();
                        }
                    }
                }
            }
            else if (e.PropertyName == "IsNewListLoaded" && ViewModel.TaskList.Count == 0 && Common.newClick)
            {
                if (Common.IsTablet(Context))
                {
                    // An empty new-task list on a tablet clears the detail pane and hides the
                    // items, which would otherwise act on a task that is no longer listed.
                    MainView.MainViewStatic.DetailView(null);
                    HideActionBarButtons();
                }
            }


            //AppRating
            if (e.PropertyName == "IsAppRateShowPopup")
            {
                
                // Resetting the flag raises another change with false, which this branch ignores,
                // so the dialog opens once for each time the view model raises it.
                if (ViewModel.IsAppRateShowPopup)
                {
                    if (Common.IsTablet(Context))
                    {
                        OrientationPopup = true;
                        builder.Create().Show();
                    }
                    else
                    {
                        OrientationPopup = true;
                        builder.Create().Show();
                    }

                    ViewModel.IsAppRateShowPopup = false;
                }
                
            }
        }

        /// <summary>
        /// Does nothing when no view model is bound.
        /// </summary>
        public void SetAppRateStatus(AppRateStausEnum enumAppRateStausEnum)
        {
            if (ViewModel != null)
            {
                ViewModel.AppRateCommand.Execute(enumAppRateStausEnum);
            }
        }

        /// <summary>
        /// A selector alpha of 20 out of 255 gives a faint highlight. Swipes in both directions run
        /// the dismiss action, and opened rows close when the list scrolls.
        /// </summary>
        private void InitializeMvxSwipeListView()
        {
            mvxSwipeListView.SetSelector(Resource.Color.dodger_blue);
            mvxSwipeListView.Selector.SetAlpha(20);
            mvxSwipeListView.SetSelection(0);
            mvxSwipeListView.SetSwipeMode(SwipeListView.SwipeModeBoth);
            mvxSwipeListView.SetSwipeActionRight(SwipeListView.SwipeActionDismiss);
            mvxSwipeListView.SetSwipeActionLeft(SwipeListView.SwipeActionDismiss);
            mvxSwipeListView.SetSwipeCloseAllItemsWhenMoveList(true);
        }

        /// <summary>
        /// The swipe list reports whether a pull may begin, and the refresher is switched to match
        /// so that it does not take gestures the list handles.
        /// </summary>
        private void OnIsPullEnabled(bool isEnabled)
        {
            refresher.Enabled = isEnabled;
        }

        /// <summary>
        /// When scrolling stops with the last row visible, the next page is requested. For example,
        /// with 20 tasks and LastVisiblePosition 19, 20 - 1 == 19, so LoadCommand runs.
        /// </summary>
        private void OnListViewScroll(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            if (e.ScrollState == ScrollState.Idle)
            {
                TotalTaskCount = ViewModel.TaskList.Count;
                var LastVisiblePosition = mvxSwipeListView.LastVisiblePosition;

                if ((TotalTaskCount - 1) == LastVisiblePosition)
                {
                    DroidConstants.IsBusy = false;
                    ViewModel.LoadCommand.Execute(e);
                }
            }
        }

        /// <summary>
        /// Swiping right accepts at once; swiping left asks for confirmation first. The position
        /// indexes TaskList directly, so it must be within the current list.
        /// </summary>
        private void OnOpenedAction(int position, bool toRight)
        {
            if (toRight)
            {
                DroidConstants.IsBusy = false;
                //if Accept / Reject is clicked at Assigned Tasks list, loading indicator got hide
                //Trigger OnVisibilityChange after Accepr/Reject action; add loading visibility invoking here.                
                ViewModel.IsLoading = true;

                Task data = ViewModel.TaskList[position];
                Toast.MakeText(Activity, String.Format(Android.App.Application.Context.GetString(Resource.String.acceptToast)) + " " + data.JobName, ToastLength.Short).Show();
                // The returned task is not awaited; the accept runs through the view model's
                // command.
                acceptTask(data).ConfigureAwait(false);
            }
            else
            {
                Task data = ViewModel.TaskList[position];
                Common._Task = data;
                ShowRejectConfirmPopup(data);
            }
        }

        /// <summary>
        /// The shared flag is set before the dialog opens, so a rebuilt view can show it again. Yes
        /// is the negative button. On tablets it sets a StackHelper with IsAccept false and the
        /// task, then runs RejectCommand. On phones it sets IsLoading, shows a toast and calls
        /// rejectTask. A null task makes Yes do nothing.
        /// </summary>
        private void ShowRejectConfirmPopup(Task task)
        {
            try
            {
                Common.IsRejectConfirmPopupShow = true;

                rejectConfirmBuilder.SetNegativeButton(Resource.String.RejectPopupYes, (s, e) =>
                {
                    if (Common.IsTablet(Context))
                    {
                        if (task != null)
                        {
                            DroidConstants.isBackFromDetail = false;
                            DroidConstants.DroidRefreshCommand = true;
                            DroidConstants._StackHelper = new StackHelper();
                            DroidConstants._StackHelper.IsAccept = false;
                            DroidConstants._StackHelper._Task = task;
                            Common._Task = task;
                            Common.IsRejectConfirmPopupShow = false;
                            ViewModel.RejectCommand.Execute(task);
                        }
                    }
                    else
                    {
                        if (task != null)
                        {
                            DroidConstants.IsBusy = false;
                            ViewModel.IsLoading = true;
                            Toast.MakeText(Activity, String.Format(Android.App.Application.Context.GetString(Resource.String.RejectConfirmPopupToastMessage)) + " " + task.JobName, ToastLength.Short).Show();
                            Common.IsRejectConfirmPopupShow = false;
                            rejectTask(task).ConfigureAwait(false);
                        }
                    }
                });

                // No only clears the flag; the dismiss listener that follows also clears
                // Common._Task.
                rejectConfirmBuilder.SetPositiveButton(Resource.String.RejectPopupNo, (s, e) =>
                {
                    Common.IsRejectConfirmPopupShow = false;
                });

                rejectConfirmBuilder.Create().Show();
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "AssignTaskFragment_ShowRejectConfirmPopup");
            }
        }

        /// <summary>
        /// Tablets are detected twice: Common.IsTablet selects this branch, and the isTablet
        /// resource selects the layout path. Tablet portrait and phone landscape open the detail
        /// through DisplayDetailView. Other orientations open it with the drawer left open and skip
        /// a repeated click on the same row. On phones the click is refused while offline.
        /// </summary>
        private void OnFrontViewClick(int position)
        {
            if (Common.IsTablet(Context))
            {
                try
                {
                    _clickedItemPosition = position;
                    _selectedTask = ViewModel.TaskList[position];
                    bool isTablet = Resources.GetBoolean(Resource.Boolean.isTablet);

                    if (isTablet)
                    {
                        if (MainView.surfaceOrientation == SurfaceOrientation.Rotation0 || MainView.surfaceOrientation == SurfaceOrientation.Rotation180)
                        {
                            HideActionBarButtons();
                            DisplayDetailView(position);
                        }
                        else
                        {
                            if (Common._mClicked == false || _openedPosition != position)
                            {
                                HideActionBarButtons();
                                _openedPosition = position;
                                Common._mClicked = true;
                                Common.closeDrawer = false;
                                ViewModel.ShowDetailCommand.Execute(ViewModel.TaskList[position]);
                            }
                        }
                    }
                    //In case of Mobile 
                    else
                    {
                        if (MainView.surfaceOrientation == SurfaceOrientation.Rotation90 || MainView.surfaceOrientation == SurfaceOrientation.Rotation270)
                        {
                            HideActionBarButtons();
                            DisplayDetailView(position);
                        }
                        else 
                        {
                            if (Common._mClicked == false || _openedPosition != position)
                            {
                                HideActionBarButtons();
                                _openedPosition = position;
                                Common._mClicked = true;
                                Common.closeDrawer = false;
                                ViewModel.ShowDetailCommand.Execute(ViewModel.TaskList[position]);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Common.ErrorLogger(ex, "AssignTaskFragment_OnFrontViewClick");
                }
            }
            else
            {
                // isBackFromDetail is set just before opening the detail, so further row clicks
                // are ignored until something clears it, as the menu and reject handlers here do.
                if (!DroidConstants.isBackFromDetail)
                {
                    CheckForNetwork((res) =>
                    {
                        IsNetworkAvailable = res;
                    }, (err) =>
                    {
                        IsNetworkAvailable = false;
                    });
                    if (IsNetworkAvailable == false)
                    {
                        if (Common._mClicked == false || _openedPosition != position)
                        {
                            _openedPosition = position;
                            Common._mClicked = true;
                            Common.ShowErrorMessage(String.Format(Android.App.Application.Context.GetString(Resource.String.NetWorkErr)), String.Format(Android.App.Application.Context.GetString(Resource.String.NetWorkTxt)));
                        }
                        else
                        {
                            Common._mClicked = false;
                        }
                        return;
                    }
                    DroidConstants.isBackFromDetail = true;
                    isLoadingState = true;
                    ViewModel.ShowDetailCommand.Execute(ViewModel.TaskList[position]);
                    isLoadingState = false;
                }
            }
        }

        private void NetworkCheck()
        {
            CheckForNetwork((res) =>
            {
                IsNetworkAvailable = res;
            }, (err) =>
            {
                IsNetworkAvailable = false;
            });
            if (IsNetworkAvailable == false)
            {
                Common.ShowErrorMessage(String.Format(Android.App.Application.Context.GetString(Resource.String.NetWorkErr)), String.Format(Android.App.Application.Context.GetString(Resource.String.NetWorkTxt)));
                return;
            }
        }

        /// <summary>
        /// Opens the detail with Common.closeDrawer set, unlike the other click path, which leaves
        /// the drawer open.
        /// </summary>
        private void DisplayDetailView(int position)
        {
            Common.closeDrawer = true;
            ViewModel.ShowDetailCommand.Execute(ViewModel.TaskList[position]);
        }

        /// <summary>
        /// Task.Delay(0) returns an already finished task, so the method completes as soon as
        /// AcceptCommand.Execute returns.
        /// </summary>
        private async System.Threading.Tasks.Task acceptTask(Task task)
        {
            ViewModel.AcceptCommand.Execute(task);
            await System.Threading.Tasks.Task.Delay(0);
        }

        private async System.Threading.Tasks.Task rejectTask(Task task)
        {
            ViewModel.RejectCommand.Execute(task);
            await System.Threading.Tasks.Task.Delay(0);
        }

        /// <summary>
        /// An empty list gets NoAssignedTaskMessage and a non-empty one NoTaskMessage. While
        /// loading, the text is left as it is, and HandlePropertyChangeEvent calls this again when
        /// IsLoading turns false.
        /// </summary>
        private void ChangeEmptyValue()
        {
            if (ViewModel.TaskList.Count <= 0)
            {
                var text = String.Format(GetString(Resource.String.NoAssignedTaskMessage));
                if (!ViewModel.IsLoading)
                {
                    emptyTextView.Text = text;
                }
            }
            else
            {
                var text = String.Format(GetString(Resource.String.NoTaskMessage));
                if (!ViewModel.IsLoading)
                {
                    emptyTextView.Text = text;
                }
            }
        }
    }
}
