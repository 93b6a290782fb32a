/*
 * Runs the main task screen as an MvvmCross fragment activity with two layouts: on phones a
 * three-tab ViewPager (new, accepted, rejected) driven by a custom tab indicator, and on tablets a
 * task list beside a detail pane, with a navigation drawer when the device counts as portrait.
 * OnCreate snapshots the display rotation into the static surfaceOrientation. Every tablet method
 * branches on that snapshot together with the isTablet resource boolean. The activity and its
 * fragments coordinate through static flags on Common and DroidConstants, such as
 * IsAccountViewOpen, orientationChange, newClick, acceptClick, rejectClick and
 * _TaskDetailViewModel. The detail pane is swapped between DetailFragment, BRIRENEXAccountFragment
 * and BlankDetailFragment by replacing the lineardetails container. An AndHUD spinner follows the
 * IsLoading property of the main view model on phones and of the task detail view model on
 * tablets.
 */
using System;
using Android.App;
using Android.OS;
using AndroidX.ViewPager.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Legacy.App;
using System.Collections.Generic;
using BRIRENEX.Mobile.UI.Droid.Adapters;
using MvvmCross.Droid.Support.V4;
using BRIRENEX.Mobile.UI.Droid.Views.Frags;
using Android.Views;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Models;
using Android.Runtime;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Content.PM;
using AndroidHUD;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;


namespace BRIRENEX.Mobile.UI.Droid.Views
{ 
    /// <summary>
    /// SingleTask launch mode keeps a single instance in its task, so a later launch, such as one
    /// from a notification, arrives in OnNewIntent instead of creating a new activity.
    /// </summary>
    [Activity(Label = "Garveno BRIRENEX Tasks", NoHistory = false,  Icon = "@drawable/icon", Theme = "@style/StyledIndicators",  LaunchMode = LaunchMode.SingleTask)]
    public class MainView : MvxFragmentActivity
    {
        /// <summary>
        /// The pager, indicator and adapter are assigned only by LoadFragmentsForPhone, so they
        /// stay null on tablets.
        /// </summary>
        private ViewPager viewPager;
        private CustomViewPageIndicator.TabPageIndicator pageIndicator;
        private MvxViewPagerFragmentAdapter viewPagerAdapter;
        public MainViewModel CurrentViewModel { get; set; }
        /// <summary>
        /// Only PortraitImplemntation assigns this, so it is non-null only when the drawer
        /// orientation was detected. The methods below dereference it only under that same
        /// orientation test, except LoadFragmentsForTablet, which null-checks it.
        /// </summary>
        private  DrawerLayout mDrawerLayout;
        /// <summary>
        /// OnCreate sets this to the newest instance, so other classes can reach the running
        /// activity without holding a reference to it.
        /// </summary>
        public static MainView MainViewStatic { get; set; }

        /// <summary>
        /// Carried across recreation through the "_isLoadingState" bundle key.
        /// </summary>
        private bool isLoadingState;
        private string jobName;

        private bool _IsMenuVisible;
        public Android.App.Fragment frag;

        /// <summary>
        /// Opened in OnCreate on the "BrirenexAppData" file, which is the same file OnNewIntent and
        /// LogOut read and write.
        /// </summary>
        ISharedPreferences sharedPreferences;
        /// <summary>
        /// Captured once in OnCreate from the display rotation. All orientation branches in this
        /// class read this snapshot rather than querying the display again, so it only changes when
        /// the activity is recreated.
        /// </summary>
        public static SurfaceOrientation surfaceOrientation;
        /// <summary>
        /// Re-reads the static Common._TaskDetailViewModel on every access, so it always reflects
        /// the detail that DetailView stored most recently.
        /// </summary>
        private TaskDetailViewModel vm => Common._TaskDetailViewModel;

        public bool value = true;

        /// <summary>
        /// Holds the phone tab index last selected. The index follows the fragment list order in
        /// LoadFragmentsForPhone: 0 new, 1 accepted, 2 rejected. The IsLoading handler reads it to
        /// skip the spinner on tab 2, and OnResume reads it to choose which refresh command to run.
        /// </summary>
        public static int SelectedTab;

        private int _SelectedTab;

        public bool valueTouch = false;
        public bool fragClick = false;
        public bool contClick = false;

        /// <summary>
        /// Holds the lineardetails frame, the container that every detail-pane fragment replaces.
        /// </summary>
        FrameLayout layoutLandscape;
        /// <summary>
        /// Each method that commits through this field first replaces it with a fresh transaction,
        /// because a committed transaction cannot be reused.
        /// </summary>
        FragmentTransaction ft;
        string mainViewModel;

        BRIRENEXAccountFragment brireNexAccountFragment;
        LinearLayout linearlayoutLandscape;

        /// <summary>
        /// Written by the callbacks passed to CheckForNetwork and read right after that call
        /// returns.
        /// </summary>
        bool IsNetworkAvailable = false;

        NetworkHandler _Network = new NetworkHandler();

        public delegate void ActionBarDrawerChangedEventHandler(object s, ActionBarDrawerEventArgs e);
        private RelativeLayout _linearLayoutDaysLefttab;
        private RelativeLayout _linearLayoutCalendertab;
        private TextView TxtDateLeft;
        private LinearLayout _ContactLayout;
        private LinearLayout _DetailLayout;
        private LinearLayout _InstructionLayout;
        ActionBarDrawerToggle mDrawerToggle;

        string newTab;
        string acceptedTab;
        string rejectedTab;
        string title;
        string networkerror;
        string networkdesc;

        /// <summary>
        /// Begins a transaction at construction. LoadFragmentsForTablet and AccountView overwrite
        /// it with a new transaction before they commit anything.
        /// </summary>
        public MainView()
        {
            ft = SupportFragmentManager.BeginTransaction();
        }

        /// <summary>
        /// Exposes the base view model as MainViewModel. The cast throws if the base holds any
        /// other type.
        /// </summary>
        public new MainViewModel ViewModel
        {
            get { return (MainViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Phones are locked to portrait, while tablets stay free to rotate and pick their
            // layout from the rotation read below.
            if (!Common.IsTablet(this))
            {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            try
            {
                
                // The rotation is read before any layout work, because LoadFragmentsForTablet
                // decides between drawer and side-by-side modes from it.
                surfaceOrientation = WindowManager.DefaultDisplay.Rotation;
                MainViewStatic = this;
                // The content view is set before base.OnCreate, and both load methods below look
                // up their views in this layout.
                SetContentView(Resource.Layout.Brirenex_MainView);
                base.OnCreate(bundle);
                sharedPreferences = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
                // string.Format with no arguments passes the text through, but it still parses
                // braces in it as format items.
                title = string.Format(GetString(Resource.String.brirenex_tasktitle));
                networkerror = string.Format(GetString(Resource.String.brirenex_network));
                networkdesc = string.Format(GetString(Resource.String.brirenex_networkdesc));
                ActionBar.Title = title;
                ActionBar.SetIcon(Resource.Drawable.ic_elogo);
                ActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#f78a15")));
                var titleViewId = Resources.GetIdentifier("action_bar_title", "id", "android");
                var TextViewTitle = (TextView)FindViewById(titleViewId);
                // The platform title view id may not resolve, so the null-conditional call skips
                // the colour change instead of throwing.
                TextViewTitle?.SetTextColor(Color.White);
                DroidConstants.NotifyCounter = 0;
                newTab = string.Format(GetString(Resource.String.brirenex_newtab));
                acceptedTab = string.Format(GetString(Resource.String.brirenex_acceptedtab));
                rejectedTab = string.Format(GetString(Resource.String.brirenex_rejectedtab));

                if (Common.IsTablet(this))
                {
                    LoadFragmentsForTablet();
                }
                else
                {
                    LoadFragmentsForPhone();
                }

                // Marks the session as launched and logged in. LogOut later writes IsUserLoggedIn
                // back to false. Commit writes synchronously before OnCreate continues.
                var editor = sharedPreferences.Edit();
                editor.PutBoolean("LaunchFirst", true);
                editor.PutBoolean("IsUserLoggedIn", true);
                editor.Commit();
                if (Common.dialogForKindleDevice)
                {
                    Common.dialogForKindleDevice = false;
                }
            }
            catch (Exception ex)
            {
                // Any failure above is logged and swallowed, so the activity stays open even if it
                // is only partly set up.
                Common.ErrorLogger(ex, "MainView_Oncreate");
            }
            

        }
        /// <summary>
        /// Builds the three phone tabs. All of them share ViewModel.TaskView, and their list order
        /// fixes the positions that _pageIndicator_PageSelected and OnResume switch on.
        /// </summary>
        private void LoadFragmentsForPhone()
        {
            List<MvxViewPagerFragmentAdapter.FragmentInfo> fragmentList = new List<MvxViewPagerFragmentAdapter.FragmentInfo>();
            fragmentList.Add(new MvxViewPagerFragmentAdapter.FragmentInfo { FragmentType = typeof(AssignedTaskFragment), Title = newTab, ViewModel = ViewModel.TaskView });
            fragmentList.Add(new MvxViewPagerFragmentAdapter.FragmentInfo { FragmentType = typeof(AcceptedTaskFragment), Title = acceptedTab, ViewModel = ViewModel.TaskView });

            fragmentList.Add(new MvxViewPagerFragmentAdapter.FragmentInfo { FragmentType = typeof(RejectedTaskFragment), Title = rejectedTab, ViewModel = ViewModel.TaskView });
            viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            // A limit of 3 is at least the number of other pages (2), so all three tab fragments
            // stay alive while swiping.
            viewPager.OffscreenPageLimit = 3;
            viewPagerAdapter = new MvxViewPagerFragmentAdapter(this, SupportFragmentManager, fragmentList);
            viewPager.Adapter = viewPagerAdapter;

            pageIndicator = FindViewById<CustomViewPageIndicator.TabPageIndicator>(Resource.Id.pageBRIRENEXIndicator);
            pageIndicator.SetViewPager(viewPager);
            pageIndicator.CurrentItem = 0;

            // Subscribing to ViewModel.PropertyChanged only here means the spinner handler below
            // is attached on phones only.
            pageIndicator.PageSelected += _pageIndicator_PageSelected;
            ViewModel.PropertyChanged += MainHandlePropertyChangeEvent;


        }

        /// <summary>
        /// Shows the spinner when IsLoading turns true and hides it when IsLoading turns false. The
        /// rejected tab (index 2) never gets the spinner, but hiding still happens on every tab.
        /// The -1 progress gives an indeterminate spinner that times out after 30 seconds.
        /// </summary>
        private void MainHandlePropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "IsLoading")
            {
                if (!Common.IsTablet(this))
                {
                    if (ViewModel.IsLoading)
                    {
                        if (SelectedTab != 2)
                        {
                            AndHUD.Shared.Show(this, string.Format(Android.App.Application.Context.GetString(Resource.String.brirenex_loader_text)), -1, MaskType.Black, TimeSpan.FromSeconds(30));
                        }
                    }
                    else
                    {
                        AndHUD.Shared.Dismiss(this);
                    }
                }
                
            }
        }

       
        /// <summary>
        /// Sets up the tablet layout: it adds the task list once per process, styles the action
        /// bar, then routes to the portrait (drawer) or landscape setup, and finally reopens the
        /// drawer after a rotation when the account pane is closed.
        /// </summary>
        private void LoadFragmentsForTablet()
        {
            try
            {
                // Common.firstLaunch is static, so only the first OnCreate in the process adds
                // MainTaskFragment. Later OnCreate calls, such as after a rotation, skip adding
                // it.
                if (!Common.firstLaunch)
                {
                    Common.firstLaunch = true;
                    MainTaskFragment mainTask = new MainTaskFragment();
                    mainTask.ViewModel = ViewModel;
                    ft = SupportFragmentManager.BeginTransaction();
                    ft.Replace(Resource.Id.OriginalFrameLayout, mainTask);
                    ft.AddToBackStack(null);
                    ft.Commit();
                }

                linearlayoutLandscape = FindViewById<LinearLayout>(Resource.Id.OriginalLayout);
                layoutLandscape = FindViewById<FrameLayout>(Resource.Id.lineardetails);

                ActionBar.Title = title;
                ActionBar.SetIcon(Resource.Drawable.ic_elogo);
                ActionBar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#f78a15")));
                var titleViewId = Resources.GetIdentifier("action_bar_title", "id", "android");
                var TextViewTitle = (TextView)FindViewById(titleViewId);
                TextViewTitle?.SetTextColor(Color.White);
                


                // Which rotations count as portrait depends on the isTablet resource. When it is
                // true, 0 and 180 mean portrait. When it is false, 90 and 270 do. For example,
                // with isTablet false and rotation 90, PortraitImplemntation runs and the drawer
                // is built.
                if (Resources.GetBoolean(Resource.Boolean.isTablet))
                {
                    if (surfaceOrientation == SurfaceOrientation.Rotation0 ||
                       surfaceOrientation == SurfaceOrientation.Rotation180)
                    {

                        PortraitImplemntation();

                    }
                    else
                    {
                        LandscapeImplementation();
                    }
                }
                else
                {
                    if (surfaceOrientation == SurfaceOrientation.Rotation90
            || surfaceOrientation == SurfaceOrientation.Rotation270)
                    {
                        PortraitImplemntation();
                    }
                    else
                    {
                        LandscapeImplementation();
                    }

                }

                // After a rotation, with no account pane showing, the drawer (if one was built) is
                // reopened and any leftover spinner is dismissed.
                if (Common.orientationChange)
                {
                    if (!Common.IsAccountViewOpen)
                    {
                        if (mDrawerLayout != null)
                        {
                            mDrawerLayout.OpenDrawer((int)GravityFlags.Start);
                        }

                        AndHUD.Shared.Dismiss(this);
                    }

                }
            }
            catch (Exception)
            {
            }

            
        }

        /// <summary>
        /// Records landscape mode, and marks an orientation change if portrait was already seen in
        /// this process. For example, starting in portrait sets portrait, then rotating sets
        /// landscape and orientationChange. If the account pane was open across that rotation, the
        /// list column is hidden so the account fills the screen, and an up arrow is shown.
        /// Otherwise no up button is shown.
        /// </summary>
        private void LandscapeImplementation()
        {
            try
            {
                Common.landscape = true;
                if (Common.portrait) { Common.orientationChange = true; }
                if (Common.orientationChange && Common.IsAccountViewOpen)
                {
                    if (Common.newClick)
                    {
                        // AssignedTaskFragment._menu is a static menu. Its accept and cancel items
                        // are hidden while the new-tasks list is the active one.
                        AssignedTaskFragment._menu.FindItem(Resource.Id.detailscancel).SetVisible(false);
                        AssignedTaskFragment._menu.FindItem(Resource.Id.detailsaccept).SetVisible(false);
                    }
                    linearlayoutLandscape.Visibility = ViewStates.Gone;
                    ActionBar.SetDisplayHomeAsUpEnabled(true);
                    ActionBar.SetHomeAsUpIndicator(Resource.Drawable.back);
                }
                else
                {
                    ActionBar.SetDisplayHomeAsUpEnabled(false);
                }
            }
            catch (Exception)
            {
            }

            
        }

        /// <summary>
        /// Builds the drawer for portrait tablets and marks an orientation change if landscape was
        /// already seen. The drawer is locked closed, so the user cannot swipe it, yet it is opened
        /// in code right away. The toggle is registered as the drawer listener so the home
        /// indicator follows the drawer state.
        /// </summary>
        private void PortraitImplemntation()
        {
            try
            {
                Common.portrait = true;
                if (Common.landscape) { Common.orientationChange = true; }
                mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
                mDrawerToggle = new ActionBarDrawerToggle(this, mDrawerLayout, Resource.Drawable.ic_drawer, Resource.String.brirenex_open, Resource.String.brirenex_close);
                mDrawerLayout.SetDrawerLockMode(DrawerLayout.LockModeLockedClosed);
                mDrawerLayout.OpenDrawer((int)GravityFlags.Start);


                ActionBar.SetDisplayHomeAsUpEnabled(true);
                ActionBar.SetDisplayUseLogoEnabled(false);
                mDrawerLayout.SetDrawerListener(mDrawerToggle);
                layoutLandscape.SetPadding(0, 0, 0, 0);
                // When the account pane survived a rotation, the list layout is restored and the
                // drawer is closed so the account stays in view, and a back arrow replaces the
                // drawer icon.
                if (Common.orientationChange && Common.IsAccountViewOpen)
                {

                    if (Common.newClick)
                    {
                        AssignedTaskFragment._menu.FindItem(Resource.Id.detailscancel).SetVisible(false);
                        AssignedTaskFragment._menu.FindItem(Resource.Id.detailsaccept).SetVisible(false);
                    }
                    linearlayoutLandscape.Visibility = ViewStates.Visible;
                    mDrawerLayout.CloseDrawer((int)GravityFlags.Start);
                    ActionBar.SetHomeAsUpIndicator(Resource.Drawable.back);

                }
                else
                {
                    ActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_drawer);
                    ActionBar.SetHomeButtonEnabled(true);
                }
            }
            catch (Exception)
            {
            }
                   

        }

        /// <summary>
        /// Handles a phone tab change. Tabs 0 and 1 refresh only when the tab actually changes and
        /// the network check passes. Without network, an error is shown, yet SelectedTab still
        /// moves. Tab 2 only sets the title. For example, going from tab 2 to tab 0 compares 2 with
        /// 0, so it refreshes.
        /// </summary>
        void _pageIndicator_PageSelected(object sender, CustomViewPageIndicator.PageSelectedEventArgs args)
        {
            DroidConstants.IsBusy = false;
            switch (args.Position)
            {
                case 0:

                    if (SelectedTab != args.Position)
                    {
                        // CheckDeviceNetwork is not awaited, so IsNetworkAvailable holds whatever
                        // its callbacks have set by the time the call returns.
                        CheckDeviceNetwork();
                        if (IsNetworkAvailable)
                        {
                            // Setting IsLoading raises the property change that
                            // MainHandlePropertyChangeEvent turns into the spinner before the
                            // refresh starts.
                            ViewModel.IsLoading = true;
                            RefreshScreen();
                            ActionBar.Title = title;
                            var titleViewId = Resources.GetIdentifier("action_bar_title", "id", "android");
                            var TextViewTitle = (TextView)FindViewById(titleViewId);
                            TextViewTitle?.SetTextColor(Color.White);
                            
                        }
                        else
                        {
                            Common.ShowErrorMessage(networkerror, networkdesc);
                        }
                    }
                    // SelectedTab is assigned only after the comparison above, so that comparison
                    // sees the previous tab.
                    SelectedTab = args.Position;
                    break;
                case 1:
                    if (SelectedTab != args.Position)
                    {
                        CheckDeviceNetwork();

                        if (IsNetworkAvailable)
                        {
                            ViewModel.IsLoading = true;
                            AcceptRefreshScreen();
                            ActionBar.Title = string.Format(Android.App.Application.Context.GetString(Resource.String.brirenex_tasktitle));
                            var titleViewId = Resources.GetIdentifier("action_bar_title", "id", "android");
                            var TextViewTitle = (TextView)FindViewById(titleViewId);
                            TextViewTitle?.SetTextColor(Color.White);
                            

                        }
                        else
                        {
                            Common.ShowErrorMessage(networkerror, networkdesc);
                        }
                    }
                    
                    SelectedTab = args.Position;
                    break;
                case 2:
                    ActionBar.Title = string.Format(Android.App.Application.Context.GetString(Resource.String.brirenex_tasktitle));
                    SelectedTab = args.Position;
                    break;
            }
        }

        /// <summary>
        /// Records the result of the network check. An error counts as no network.
        /// </summary>
        private void CheckDeviceNetwork()
        {
            
            CheckForNetwork(res =>
            {
                IsNetworkAvailable = res;
            },
                err =>
                {

                    IsNetworkAvailable = false;
                });
        }

        /// <summary>
        /// Looks up the due-date views in the current detail layout, then recolours the days-left
        /// header for the stored task detail. OnResume calls it after a rotation because the
        /// recreated views have lost their colour.
        /// </summary>
        private void VisibleDueInDays()
        {
            try
            {
                _linearLayoutCalendertab = FindViewById<RelativeLayout>(Resource.Id.linearLayoutCalendertab);
                _linearLayoutDaysLefttab = FindViewById<RelativeLayout>(Resource.Id.linear_layout_duindays);
                _DetailLayout = FindViewById<LinearLayout>(Resource.Id.layoutdetails);
                // The plain heading background is applied first, and UpdatebackgroudResource
                // overrides it only when a task with a due date is present.
                _linearLayoutDaysLefttab.SetBackgroundResource(Resource.Drawable.bg_date_heading);
                _InstructionLayout = FindViewById<LinearLayout>(Resource.Id.layoutinstruction);
                _ContactLayout = FindViewById<LinearLayout>(Resource.Id.layoutcontact);

                TxtDateLeft = FindViewById<TextView>(Resource.Id.Duedate);

                if(Common._TaskDetailViewModel != null)
                {
                    if (Common._TaskDetailViewModel.Task != null)
                    {
                        UpdatebackgroudResource(Common._TaskDetailViewModel);
                    }
                }

                if (vm != null && vm.Task != null)
                    UpdatebackgroudResource(vm);
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "MainView_VisibleDueInDays");
            }
        }


        /// <summary>
        /// Saves state after base has run. If loading is in progress, the spinner is dismissed when
        /// the network was available or when returning from task detail. The tab index is taken
        /// from the action bar's navigation index rather than SelectedTab, and the menu flag is
        /// always saved as true.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {

            base.OnSaveInstanceState(outState);
            if (ViewModel.IsLoading)
            {
                isLoadingState = true;
                if (IsNetworkAvailable)
                {
                    AndHUD.Shared.Dismiss(this);
                }
                else if (Common.IsBackFromTaskDetail)
                {
                    AndHUD.Shared.Dismiss(this);
                }
            }
            outState.PutInt("_SelectedTab", ActionBar.SelectedNavigationIndex);
            outState.PutString("JobName", jobName);
            outState.PutBoolean("_isLoadingState", isLoadingState);
            //Some flags controlling my visibility for buttons on orientation etc
            _IsMenuVisible = true;
            outState.PutBoolean("_IsMenuVisible", _IsMenuVisible);
        }


        /// <summary>
        /// Reads the saved flags before base restores the fragments. If the view model is still
        /// loading, isLoadingState is cleared and IsLoading is set to true again.
        /// </summary>
        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            isLoadingState = savedInstanceState.GetBoolean("_isLoadingState");
            _IsMenuVisible = savedInstanceState.GetBoolean("_IsMenuVisible");
            mainViewModel = savedInstanceState.GetString("viewmodel");
            if (ViewModel.IsLoading)
            {
                isLoadingState = false;
                ViewModel.IsLoading = true;

            }

            base.OnRestoreInstanceState(savedInstanceState);
        }

        

        /// <summary>
        /// Handles intents delivered to the existing SingleTask instance. A notification extra
        /// refreshes the lists when a token exists and goes to login when it does not. Without that
        /// extra, the IsNotification preference or the DroidRefreshCommand flag triggers a refresh.
        /// Otherwise a CollectionChangedMessage is published through the messenger. An intent with
        /// no extras does nothing.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            ISharedPreferences prefs = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);

            var extras = intent.Extras;
            if (extras != null)
            {
                if (extras.ContainsKey("BrirenexNotification"))
                {
                    // A null or empty token sends the user to login instead of refreshing.
                    if (!string.IsNullOrEmpty(ViewModel.CurrentUserCredential.Token))
                    {
                        DroidConstants.NotifyCounter = 0;
                        DroidConstants.isBackFromDetail = false;
                        ViewModel.TaskView.DroidRefreshCommand.Execute(DroidConstants._StackHelper);
                    }
                    else
                    {
                        NavigateToLogin();
                    }
                }
                else
                {
                    if (prefs.GetBoolean("IsNotification", false))
                    {
                        DroidConstants.NotifyCounter = 0;
                        DroidConstants.isBackFromDetail = false;
                        ViewModel.TaskView.DroidRefreshCommand.Execute(DroidConstants._StackHelper);
                    }
                    else
                    {
                        if (DroidConstants.DroidRefreshCommand)
                        {
                            // The flag is cleared before the command runs, so each time it is set
                            // it causes one refresh only.
                            DroidConstants.DroidRefreshCommand = false;
                            ViewModel.TaskView.IsLoading = true;
                            DroidConstants.isBackFromDetail = false;
                            ViewModel.TaskView.DroidRefreshCommand.Execute(DroidConstants._StackHelper);
                        }
                        else
                        {
                            DroidConstants.isBackFromDetail = false;
                            var message = new CollectionChangedMessage(this);
                            Mvx.IoCProvider.Resolve<IMvxMessenger>().Publish(message);
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Tablets re-run base, recolour the due-date views after a rotation, reopen the drawer in
        /// portrait unless the account pane is open, and clear the click flag. Phones refresh the
        /// selected tab on each resume, except right after a rotation or while IsFirstResume is
        /// set, in which case that flag is cleared so the next resume refreshes. Both branches end
        /// by dismissing the spinner.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                var titleViewId = Resources.GetIdentifier("action_bar_title", "id", "android");
                var TextViewTitle = (TextView)FindViewById(titleViewId);
                TextViewTitle?.SetTextColor(Color.White);
                if (Common.IsTablet(this))
                {
                    base.OnResume();

                    if (Common.orientationChange)
                    {
                        VisibleDueInDays();
                    }

                    if (Resources.GetBoolean(Resource.Boolean.isTablet))
                    {
                        if ((surfaceOrientation == SurfaceOrientation.Rotation0 || surfaceOrientation == SurfaceOrientation.Rotation180) && !Common.IsAccountViewOpen)
                        {

                            mDrawerLayout.OpenDrawer((int)GravityFlags.Start);
                        }
                    }
                    else
                    {
                        if ((surfaceOrientation == SurfaceOrientation.Rotation90 || surfaceOrientation == SurfaceOrientation.Rotation270) && !Common.IsAccountViewOpen)
                        {
                            mDrawerLayout.OpenDrawer((int)GravityFlags.Start);
                        }
                    }

                    // This test only clears IsFirstResume and writes a console line. The spinner
                    // is dismissed below either way.
                    if (ViewModel == null || ViewModel.TaskView == null || Common.orientationChange || Common.IsAccountViewOpen || Common.IsFirstResume)
                    {
                        System.Console.WriteLine("OnResume() : AndroidHUD.AndHUD.Shared.Dismiss(this) ");
                        Common.IsFirstResume = false;
                    }

                    Common._mClicked = false;
                    AndHUD.Shared.Dismiss(this);
                }
                else
                {
                    base.OnResume();

                    if (ViewModel != null && ViewModel.TaskView != null && !Common.orientationChange && !Common.IsFirstResume)
                    {

                        ViewModel.IsLoading = true;
                        // Only tabs 0 and 1 have a refresh command here. On tab 2 IsLoading is
                        // still set, but the IsLoading handler shows no spinner for that tab.
                        if (SelectedTab == 0)
                        {
                            ViewModel.TaskView.NewRefreshCommand.Execute(null);

                        }
                        else if (SelectedTab == 1)
                        {
                            ViewModel.TaskView.AcceptRefreshCommand.Execute(null);

                        }

                    }
                    else
                    {
                        Common.IsFirstResume = false;
                    }
                    

                    AndHUD.Shared.Dismiss(this);
                }
                
            }
            catch (Exception ex)
            {

                Common.ErrorLogger(ex, "MainView_OnResume");
            }
                
                
            
        }


        /// <summary>
        /// Clearing the flag here means an orientationChange set while the activity is recreated
        /// lasts from OnCreate through the first OnResume only.
        /// </summary>
        protected override void OnPause()
        {

            base.OnPause();
            Common.orientationChange = false;


        }

        



        /// <summary>
        /// Inflates the account menu into the action bar. Returning true makes the menu display.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var titleViewId = Resources.GetIdentifier("action_bar_title", "id", "android");
            var TextViewTitle = (TextView)FindViewById(titleViewId);
            TextViewTitle?.SetTextColor(Color.White);
            MenuInflater.Inflate(Resource.Menu.account_menu, menu);
            return true;
        }
        /// <summary>
        /// On tablets, the home button is routed by orientation: portrait returns the drawer
        /// handler's result, while landscape handles the account pane and falls through to base. On
        /// phones, the notification and refresh items return false, leaving them unconsumed so
        /// other handlers, such as fragments' menus, can take them.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            try
            {
                if (Common.IsTablet(this))
                {
                    if (Resources.GetBoolean(Resource.Boolean.isTablet))
                    {
                        if (surfaceOrientation == SurfaceOrientation.Rotation0 ||
                           surfaceOrientation == SurfaceOrientation.Rotation180)
                        {
                            return PortraitDrawerToggleImplementation(item);
                        }
                        else
                        {
                            LandscapeDrawerToggleImplementation();
                        }
                    }
                    else
                    {
                        if (surfaceOrientation == SurfaceOrientation.Rotation90
                || surfaceOrientation == SurfaceOrientation.Rotation270)
                        {
                            return PortraitDrawerToggleImplementation(item);
                        }
                        else
                        {
                            LandscapeDrawerToggleImplementation();
                        }

                    }
                }
                else
                {
                    switch (item.ItemId)
                    {
                        case Resource.Id.actionbarnotifications:
                            return false;
                        case Resource.Id.refreshlist:
                            DroidConstants.IsBusy = false;
                            return false;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {

                Common.ErrorLogger(ex, "MainView_OnCreateOptionsMenu");
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The toggle runs first, then the drawer state is read. If the item was the toggle, the
        /// drawer now reports closed and no reject flow is active, the code leaves the account pane
        /// or, when none is open, clears the drawer and account flags and refreshes the list. When
        /// that test fails but the account pane is open, it still goes back from the account.
        /// </summary>
        private bool PortraitDrawerToggleImplementation(IMenuItem item)
        {
            if (mDrawerToggle.OnOptionsItemSelected(item) && !mDrawerLayout.IsDrawerOpen((int)GravityFlags.Start) && !Common.rejectClick)
            {
                if (Common.IsAccountViewOpen)
                {
                    BackFromAccount();
                    ActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_drawer);

                }

                else
                {
                    Common.closeDrawer = false;
                    Common.IsAccountViewOpen = false;
                    RefreshScreen();
                }
            }
            else if (Common.IsAccountViewOpen)
            {
               
                BackFromAccount();
                ActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_drawer);
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Landscape has no drawer, so the home button only closes an open account pane and then
        /// hides the up button.
        /// </summary>
        private void LandscapeDrawerToggleImplementation()
        {
            if (Common.IsAccountViewOpen)
            {

                BackFromAccount();
                ActionBar.SetDisplayHomeAsUpEnabled(false);

            }
        }

        /// <summary>
        /// Base is never called. On a tablet with the account pane open, back closes the pane and
        /// restores the home indicator for the orientation. In every other case the whole task
        /// moves to the background instead of finishing the activity.
        /// </summary>
        public override void OnBackPressed()
        {
            try
            {
                if (Common.IsTablet(this))
                {
                    if (Common.IsAccountViewOpen)
                    {
                        BackFromAccount();
                        if (Resources.GetBoolean(Resource.Boolean.isTablet))
                        {
                            if (surfaceOrientation == SurfaceOrientation.Rotation0 ||
                                surfaceOrientation == SurfaceOrientation.Rotation180)
                            {
                                ActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_drawer);
                            }
                            else
                            {
                                ActionBar.SetDisplayHomeAsUpEnabled(false);
                            }
                        }
                        else
                        {
                            if (surfaceOrientation == SurfaceOrientation.Rotation90
                || surfaceOrientation == SurfaceOrientation.Rotation270)
                            {
                                ActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_drawer);
                            }
                            else
                            {
                                ActionBar.SetDisplayHomeAsUpEnabled(false);
                            }

                        }


                    }
                    else
                    {
                        this.MoveTaskToBack(true);
                    }
                }
                else
                {

                    this.MoveTaskToBack(true);
                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "MainView_OnBackPressed");
            }

        }

       
        /// <summary>
        /// ClearTask together with NewTask empties the current task so login becomes its root, and
        /// Finish removes this activity.
        /// </summary>
        private void NavigateToLogin()
        {
            Intent loginIntent = new Intent(this, typeof(LoginView));
            loginIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(loginIntent);
            this.Finish();

        }

        /// <summary>
        /// On tablets, the static click flags choose the refresh: newClick wins over acceptClick,
        /// and with neither set nothing runs. On phones, the new-tasks refresh always runs.
        /// </summary>
        public void RefreshScreen()
        {
            if (ViewModel != null)
            {

                if (ViewModel.TaskView != null)
                {
                    if (Common.IsTablet(this))
                    {
                        if (Common.newClick)
                        {
                            ViewModel.TaskView.NewRefreshCommand.Execute(null);
                        }
                        else if (Common.acceptClick)
                        {
                            ViewModel.TaskView.AcceptRefreshCommand.Execute(null);
                        }
                    }
                    else
                    {
                        ViewModel.TaskView.NewRefreshCommand.Execute(null);

                    }
                }
            }
        }

        public void AcceptRefreshScreen()
        {
            if (ViewModel != null)
            {

                if (ViewModel.TaskView != null)
                {

                    ViewModel.TaskView.AcceptRefreshCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Opens the account pane on tablets only. The accept and cancel items are hidden unless an
        /// accept or reject flow is active. IsAccountViewOpen is set before the fragment swap so
        /// later handlers see the pane as open. The fragment gets the main view model in its
        /// constructor and AccountView as its bound view model.
        /// </summary>
        public void AccountView()
        {
            try
            {
                if (Common.IsTablet(this))
                {
                    if (!Common.acceptClick && !Common.rejectClick)
                    {
                        AssignedTaskFragment._menu.FindItem(Resource.Id.detailscancel).SetVisible(false);
                        AssignedTaskFragment._menu.FindItem(Resource.Id.detailsaccept).SetVisible(false);
                    }

                    Common.IsAccountViewOpen = true;
                    ft = SupportFragmentManager.BeginTransaction();
                    brireNexAccountFragment = new BRIRENEXAccountFragment(ViewModel);
                    brireNexAccountFragment.ViewModel = ViewModel.AccountView;
                    ft.Replace(Resource.Id.lineardetails, brireNexAccountFragment);
                    ft.AddToBackStack(null);
                    ft.Commit();

                    // In the drawer orientation the drawer closes to reveal the pane. In landscape
                    // the list column is hidden and an up button is shown instead.
                    if (Resources.GetBoolean(Resource.Boolean.isTablet))
                    {
                        if (surfaceOrientation == SurfaceOrientation.Rotation0 ||
                            surfaceOrientation == SurfaceOrientation.Rotation180)
                        {

                            mDrawerLayout.CloseDrawer((int)GravityFlags.Start);


                        }
                        else
                        {
                            linearlayoutLandscape.Visibility = ViewStates.Gone;
                            ActionBar.SetDisplayHomeAsUpEnabled(true);

                        }
                    }
                    else
                    {
                        if (surfaceOrientation == SurfaceOrientation.Rotation90
                || surfaceOrientation == SurfaceOrientation.Rotation270)
                        {

                            mDrawerLayout.CloseDrawer((int)GravityFlags.Start);

                        }
                        else
                        {
                            linearlayoutLandscape.Visibility = ViewStates.Gone;
                            ActionBar.SetDisplayHomeAsUpEnabled(true);

                        }
                    }

                    ActionBar.SetHomeAsUpIndicator(Resource.Drawable.back);



                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "MainView_AccountView");
            }
        }

        /// <summary>
        /// Closes the drawer only in the drawer orientation, and does nothing in other
        /// orientations.
        /// </summary>
        public void  Drowerclose()
        {
            if(Resources.GetBoolean(Resource.Boolean.isTablet))
            {
                if (surfaceOrientation == SurfaceOrientation.Rotation0 ||
                    surfaceOrientation == SurfaceOrientation.Rotation180)
                {
                    mDrawerLayout.CloseDrawer((int)GravityFlags.Start);
                }
            }
            else
            {
                if(surfaceOrientation == SurfaceOrientation.Rotation90
                || surfaceOrientation == SurfaceOrientation.Rotation270)
                {
                    mDrawerLayout.CloseDrawer((int)GravityFlags.Start);
                   
                }
            }
            
        }

        /// <summary>
        /// Adapts the callback-based NetworkHandler.CheckNetwork to the caller's success and error
        /// actions.
        /// </summary>
        private async Task CheckForNetwork(Action<bool> SuccessAction, Action<Exception> ErrorAction)
        {
            await this._Network.CheckNetwork(successResult =>
            {
                SuccessAction(successResult);
            },
            errorResult =>
            {

                ErrorAction(errorResult);
            });
        }


        

        /// <summary>
        /// Shows a task detail on tablets only. The network check is not awaited, and no network
        /// leads to the blank pane. In the drawer orientation, an open drawer is closed only when
        /// Common.closeDrawer allows it. A null view model also leads to the blank pane.
        /// </summary>
        public void DetailView(TaskDetailViewModel taskdetailviewmodel)
        {

            try
            {
                if (Common.IsTablet(this))
                {
                    CheckForNetwork(res =>
                    {
                        IsNetworkAvailable = res;
                    },
                            err =>
                            {

                                IsNetworkAvailable = false;
                            });
                    if (IsNetworkAvailable)
                    {
                        if (Resources.GetBoolean(Resource.Boolean.isTablet))
                        {
                            if ((surfaceOrientation == SurfaceOrientation.Rotation0 || surfaceOrientation == SurfaceOrientation.Rotation180)
                                && (mDrawerLayout.IsDrawerOpen((int)GravityFlags.Start) && Common.closeDrawer))
                            {

                                mDrawerLayout.CloseDrawer((int)GravityFlags.Start);
                            }

                        }
                        else
                        {
                            if ((surfaceOrientation == SurfaceOrientation.Rotation90 || surfaceOrientation == SurfaceOrientation.Rotation270) &&
                                (mDrawerLayout.IsDrawerOpen((int)GravityFlags.Start) && Common.closeDrawer))
                            {

                                mDrawerLayout.CloseDrawer((int)GravityFlags.Start);
                            }
                        }
                        if (taskdetailviewmodel == null)
                        {
                            LoadBlankFragmentInDetail();
                        }
                        else
                        {
                            Common.IsDetailLoaded = true;
                            // The handler moves from the previous detail's view model to this one,
                            // so each view model raises its events here once.
                            if (Common._TaskDetailViewModel != null)
                                Common._TaskDetailViewModel.PropertyChanged -= HandlePropertyChangeEvent;
                            Common._TaskDetailViewModel = taskdetailviewmodel;
                            taskdetailviewmodel.PropertyChanged += HandlePropertyChangeEvent;
                            // The handler is attached just before this assignment, so setting
                            // IsLoading here already shows the spinner through
                            // HandlePropertyChangeEvent.
                            taskdetailviewmodel.IsLoading = true;
                            // This local transaction shadows the ft field.
                            FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                            DetailFragment detailFrag = new DetailFragment();
                            detailFrag.ViewModel = taskdetailviewmodel;
                            ft.Replace(Resource.Id.lineardetails, detailFrag);
                            ft.AddToBackStack(null);

                            ft.Commit();
                        }

                       




                    }
                    else
                    {
                        LoadBlankFragmentInDetail();
                    }
                }
            }
            catch(Exception ex)
            {
                Common.ErrorLogger(ex, "MainView_DetailView");
            }
            
        }

        /// <summary>
        /// IsLoading changes toggle the spinner. Task changes re-find the detail views, reset the
        /// days-left background and recolour it. For an emergency task while the new-tasks list is
        /// active, the accept and cancel items are hidden. Any other task shows them. Failures,
        /// such as views missing from the current pane, are logged.
        /// </summary>
        private void HandlePropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // The view model is read from the static _TaskDetailViewModel, the one that
                // DetailView last attached this handler to.
                TaskDetailViewModel vm = Common._TaskDetailViewModel;
                if (e.PropertyName == "IsLoading" )
                {
                    if(!vm.IsLoading)
                        AndHUD.Shared.Dismiss(this);
                    else
                        AndHUD.Shared.Show(this, string.Format(Android.App.Application.Context.GetString(Resource.String.brirenex_loader_text)), -1, MaskType.Black, TimeSpan.FromSeconds(30));
                }
                else if(e.PropertyName=="Task")
                {
                    _DetailLayout = FindViewById<LinearLayout>(Resource.Id.layoutdetails);
                    _linearLayoutCalendertab = FindViewById<RelativeLayout>(Resource.Id.linearLayoutCalendertab);
                    _linearLayoutDaysLefttab = FindViewById<RelativeLayout>(Resource.Id.linear_layout_duindays);
                    _linearLayoutDaysLefttab.SetBackgroundResource(Resource.Drawable.bg_date_heading);
                    if(Common._TaskDetailViewModel != null)
                    {
                        if (Common._TaskDetailViewModel.Task != null)
                        {
                            UpdatebackgroudResource(Common._TaskDetailViewModel);
                        }
                    }

                    _InstructionLayout = FindViewById<LinearLayout>(Resource.Id.layoutinstruction);
                    _ContactLayout = FindViewById<LinearLayout>(Resource.Id.layoutcontact);
                    TxtDateLeft = FindViewById<TextView>(Resource.Id.Duedate);

                    if (vm.Task != null && vm.Task.StatusId == (int)Status.Emergency)
                    {
                        if (Common.newClick)
                        {
                            if (AssignedTaskFragment._menu != null)
                            {
                                AssignedTaskFragment._menu.FindItem(Resource.Id.detailscancel).SetVisible(false);
                                AssignedTaskFragment._menu.FindItem(Resource.Id.detailsaccept).SetVisible(false);
                            }
                        }
                    }
                    else
                    {
                        if (AssignedTaskFragment._menu != null)
                        {
                            AssignedTaskFragment._menu.FindItem(Resource.Id.detailscancel).SetVisible(true);
                            AssignedTaskFragment._menu.FindItem(Resource.Id.detailsaccept).SetVisible(true);
                        }
                    }

                    if (vm.Task != null)
                        UpdatebackgroudResource(vm);



                }
            }
            catch(Exception ex)
            {
                Common.ErrorLogger(ex, "MainView_HandlePropertyChangeEvent");
            }
            
           
        }

        /// <summary>
        /// Requires the days-left and calendar views to have been found by the caller.
        /// DateTime.MinValue means no due date, so both tabs are hidden and the method stops.
        /// </summary>
        private void UpdatebackgroudResource(TaskDetailViewModel tdvm)
        {
            
            DateTime duedate = (DateTime)tdvm.Task.PlannedEndDate;

            if (duedate == DateTime.MinValue)
            {
                _linearLayoutDaysLefttab.Visibility = ViewStates.Gone;
                _linearLayoutCalendertab.Visibility = ViewStates.Gone;
                return;
            }
            else
            {
                _linearLayoutDaysLefttab.Visibility = ViewStates.Visible;
                _linearLayoutCalendertab.Visibility = ViewStates.Visible;
            }


            int daysLeft;
            // Both sides go through the same UTC conversion, so the subtraction gives the real
            // time remaining.
            var timeDifference = duedate.ToUniversalTime() - DateTime.Now.ToUniversalTime();

            double daysLeftDouble = timeDifference.TotalDays;
            // Negative values are floored, positive values are rounded up
            daysLeft = (daysLeftDouble > 0) ? (int)System.Math.Ceiling(daysLeftDouble) : (int)System.Math.Floor(daysLeftDouble);


            if (daysLeft < 0)
            {
                _linearLayoutDaysLefttab.SetBackgroundResource(Resource.Drawable.bg_date_heading_late);

            } 
            else if (daysLeft >= 0 && daysLeft <= 1)
            {
                _linearLayoutDaysLefttab.SetBackgroundResource(Resource.Drawable.bg_date_heading_duenow);
            }
            else if (daysLeft > 1)
            {
                _linearLayoutDaysLefttab.SetBackgroundResource(Resource.Drawable.bg_date_heading_normal);

            }
            else
            {
                _linearLayoutDaysLefttab.SetBackgroundResource(Resource.Drawable.bg_date_heading_normal);
            }
            return;
        }
        /// <summary>
        /// Returns from the account pane on tablets. It restores the drawer in portrait or the list
        /// column in landscape, clears the drawer and account flags, shows the blank detail pane,
        /// and refreshes the list unless a reject flow is active.
        /// </summary>
        public void BackFromAccount()
        {
            try
            {
                if (Common.IsTablet(this))
                {
                    if (Resources.GetBoolean(Resource.Boolean.isTablet))
                    {
                        if (surfaceOrientation == SurfaceOrientation.Rotation0 ||
                            surfaceOrientation == SurfaceOrientation.Rotation180)
                        {

                            mDrawerLayout.OpenDrawer((int)GravityFlags.Start);


                        }
                        else
                        {
                            linearlayoutLandscape.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        if (surfaceOrientation == SurfaceOrientation.Rotation90
                || surfaceOrientation == SurfaceOrientation.Rotation270)
                        {

                            mDrawerLayout.OpenDrawer((int)GravityFlags.Start);


                        }
                        else
                        {
                            linearlayoutLandscape.Visibility = ViewStates.Visible;
                        }

                    }

                    Common.closeDrawer = false;
                    Common.IsAccountViewOpen = false;
                    LoadBlankFragmentInDetail();

                    if (!Common.rejectClick)
                    {
                        RefreshScreen();
                    }


                }
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "MainView_BackFromAccount");
            }
        }

        /// <summary>
        /// Clears IsDetailLoaded and fills the detail pane with a blank fragment. In the drawer
        /// orientation it opens the drawer so a task can be picked. While the new-tasks list is
        /// active it hides the accept and cancel items.
        /// </summary>
        private void LoadBlankFragmentInDetail()
        {
            if (Common.IsTablet(this))
            {
                Common.IsDetailLoaded = false;
                FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                BlankDetailFragment bdf = new BlankDetailFragment();
                ft.Replace(Resource.Id.lineardetails, bdf);
                ft.AddToBackStack(null);
                ft.Commit();

                if (Resources.GetBoolean(Resource.Boolean.isTablet))
                {
                    if (surfaceOrientation == SurfaceOrientation.Rotation0 ||
                        surfaceOrientation == SurfaceOrientation.Rotation180)
                    {
                        mDrawerLayout.OpenDrawer((int)GravityFlags.Start);
                    }
                }
                else
                {
                    if (surfaceOrientation == SurfaceOrientation.Rotation90
                        || surfaceOrientation == SurfaceOrientation.Rotation270)
                    {

                        mDrawerLayout.OpenDrawer((int)GravityFlags.Start);

                    }
                }

                if (Common.newClick)
                {
                    AssignedTaskFragment._menu.FindItem(Resource.Id.detailscancel).SetVisible(false);
                    AssignedTaskFragment._menu.FindItem(Resource.Id.detailsaccept).SetVisible(false);
                }
            }
           

        }


        /// <summary>
        /// Resets the shared Common state, marks the user as logged out in preferences, and starts
        /// login as the root of a cleared task before finishing this activity.
        /// </summary>
        public void LogOut()
        {

            Common.ResetParameter();
            
            // set logged in value false and go to login page
            ISharedPreferences prefs = GetSharedPreferences("BrirenexAppData", FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutBoolean("IsUserLoggedIn", false);
            editor.PutBoolean("IsOrientationChange", false);
            editor.Commit();

            Intent loginIntent = new Intent(this, typeof(LoginView));
            loginIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ClearTask);
            StartActivity(loginIntent);
            this.Finish();
        }
    }
}
