/*
 * Hosts a three-tab task pager for new, accepted and rejected tasks, whose tab fragments all share
 * the main view model's TaskView. OnCreateView inflates the layout, reads the tab titles and wires
 * the header buttons; OnViewCreated then builds the pager from those titles, so it depends on
 * running second. Tab changes go through _pageIndicator_PageSelected, which keeps the static
 * Common flags newClick, acceptClick and rejectClick in step and refreshes a tab only when it was
 * not already flagged. Errors in each step are caught and passed to Common.ErrorLogger.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidHUD;
using AndroidX.ViewPager.Widget;
using CustomViewPageIndicator;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Plugin.WebBrowser.Platforms.Android;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.UI.Droid.Adapters;
using BRIRENEX.Mobile.UI.Droid.Utilities;

namespace BRIRENEX.Mobile.UI.Droid.Views.Frags
{
    /// <summary>
    /// Register sets the Java class name of the peer type, which Android uses to instantiate the
    /// fragment by name.
    /// </summary>
    [Register("brirenex.mobile.ui.droid.views.frags.MainTaskFragment")]
    [MvxUnconventional]
    public class MainTaskFragment : MvvmCross.Droid.Support.V4.MvxFragment
    {
        private ViewPager viewPager;
        private TabPageIndicator pageIndicator;
        private MvxViewPagerFragmentAdapter viewPagerAdapter;
        /// <summary>
        /// Tab titles read from string resources in OnCreateView and used by OnViewCreated for the
        /// pager tabs.
        /// </summary>
        private string newTab;
        private string acceptedTab;
        private string rejectedTab;
        private Activity parentActivity;
        public MainTaskFragment()
        {
            RetainInstance = true;
        }

        /// <summary>
        /// Casts the base view model; a view model of another type makes the getter throw
        /// InvalidCastException.
        /// </summary>
        public new MainViewModel ViewModel
        {
            get => (MainViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        public MainViewModel CurrentViewModel
        {
            get;
            set;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                var view = base.OnCreateView(inflater, container, savedInstanceState);
                var root = this.BindingInflate(Resource.Layout.fragment_maintask, null);
                newTab = string.Format(GetString(Resource.String.eServices_iBRIRENEX_TMZ_String0014));
                acceptedTab = string.Format(GetString(Resource.String.eServices_iBRIRENEX_TMZ_String0002));
                rejectedTab = string.Format(GetString(Resource.String.eServices_iBRIRENEX_TMZ_String0028));

                // If this or anything else in the block throws, the exception is logged and null
                // is returned, so the fragment gets no view and Android skips OnViewCreated.
                parentActivity = (Activity)container.Context;

                ImageView ivLionNewsLinkButton = root.FindViewById<ImageView>(Resource.Id.lionLabel);
                ivLionNewsLinkButton.Click += (o, e) =>
                {
                    MvxWebBrowserTask webPageManager = new MvxWebBrowserTask();
                    // Opens a fixed help page in the device browser.
                    webPageManager.ShowWebPage("https://mobileapps.example/AndroidInstructionManual.html");
                };
                ImageView btnAccount = root.FindViewById<ImageView>(Resource.Id.accountT);
                btnAccount.Click += (o, e) =>
                {
                    ViewModel.AccountCommand.Execute(null);
                };

                return root;
            }
            catch (Exception ex)
            {
                Common.ErrorLogger(ex, "MainTaskFragment_OnCreateView");
                return null;
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            try
            {
                // List order sets pager positions 0, 1 and 2, which the switch in
                // _pageIndicator_PageSelected relies on; all three tabs get the same TaskView
                // instance, so its lists and commands are shared.
                var tabs = new List<MvxViewPagerFragmentAdapter.FragmentInfo>
                {
                    new MvxViewPagerFragmentAdapter.FragmentInfo
                    {
                        FragmentType = typeof(AssignedTaskFragment),
                        Title = newTab,
                        ViewModel = ViewModel.TaskView
                    },
                    new MvxViewPagerFragmentAdapter.FragmentInfo
                    {
                        FragmentType = typeof(AcceptedTaskFragment),
                        Title = acceptedTab,
                        ViewModel = ViewModel.TaskView
                    } ,
                    new MvxViewPagerFragmentAdapter.FragmentInfo
                    {
                        FragmentType = typeof(RejectedTaskFragment),
                        Title = rejectedTab,
                        ViewModel =ViewModel.TaskView
                    }
                };
                viewPager = view.FindViewById<ViewPager>(Resource.Id.vpPager);
                // With three pages, a limit of 3 keeps every tab fragment alive once created
                // instead of destroying it on swipe.
                viewPager.OffscreenPageLimit = 3;
                viewPagerAdapter =
                    new MvxViewPagerFragmentAdapter(Activity, ChildFragmentManager, tabs);
                viewPager.Adapter = viewPagerAdapter;
                pageIndicator = view.FindViewById<TabPageIndicator>(Resource.Id.tabs);

                pageIndicator.SetViewPager(viewPager);
                pageIndicator.CurrentItem = 0;
                pageIndicator.PageSelected += _pageIndicator_PageSelected;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Exception in OnViewCreated" + ex.StackTrace + "----------------------------------------" + ex.Message);
                Common.ErrorLogger(ex, "MainTaskFragment_OnViewCreated");
            }
        }

        /// <summary>
        /// Runs on every tab change: it dismisses any progress HUD, clears the busy and closeDrawer
        /// flags and, unless the account view is open, passes null to the shared main view's
        /// DetailView before handling the new position.
        /// </summary>
        private void _pageIndicator_PageSelected(object sender, PageSelectedEventArgs args)
        {
            try
            {
                AndHUD.Shared.Dismiss(Context);
                DroidConstants.IsBusy = false;
                Common.closeDrawer = false;

                if (!Common.IsAccountViewOpen)
                {
                  MainView.MainViewStatic.DetailView(null);
                }

                switch (args.Position)
                {
                    case 0:   // New
                        // Refreshes only when New was not already flagged; moving to Accepted or
                        // Rejected clears newClick, so returning to New refreshes again.
                        if (!Common.newClick)
                        {
                            NewRefreshScreen();
                            Common.newClick = true;
                            Common.acceptClick = false;
                            Common.rejectClick = false;
                        }

                        break;

                    case 1:   // Accepted
                        if (!Common.acceptClick)
                        {
                            AcceptRefreshScreen();
                            Common.newClick = false;
                            Common.acceptClick = true;
                            Common.rejectClick = false;
                        }
                        else
                        {
                            // Accepted was already flagged, which can happen because the flags are
                            // static and outlive this fragment: instead of refreshing, a stored
                            // task detail view model, if any, is shown again unless the account
                            // view is open.
                            if (Common._TaskDetailViewModel != null)
                            {
                                if(!Common.IsAccountViewOpen)
                                {
                                    Common.closeDrawer = true;
                                    MainView.MainViewStatic.DetailView(Common._TaskDetailViewModel);
                                    Common._TaskDetailViewModel.IsLoading = false;
                                }
   

                            }
                        }

                        break;
                    case 2:  // Rejected
                        // No refresh for Rejected; clearing the other flags makes the next New or
                        // Accepted selection refresh that tab.
                        Common.newClick = false;
                        Common.acceptClick = false;
                        Common.rejectClick = true;
                        break;
                }

            }
            catch (Exception ex)
            {
                System.Console.WriteLine("pageIndicator_PageSelected(object sender, PageSelectedEventArgs args)" + ex.Message);
                Common.ErrorLogger(ex, "MainTaskFragment__pageIndicator_PageSelected");
            }
        }

        private void RefreshScreen()
        {
            if (ViewModel != null && ViewModel.TaskView != null)
            {
               
                ViewModel.TaskView.RefreshCommand.Execute();

            }
        }

        /// <summary>
        /// Sets IsLoading around the accepted-list command; nothing runs when the view model or
        /// TaskView is null, and exceptions reach the catch in _pageIndicator_PageSelected.
        /// </summary>
        private void AcceptRefreshScreen()
        {
            if (ViewModel != null && ViewModel.TaskView != null)
            {
                ViewModel.IsLoading = true;
                ViewModel.TaskView.AcceptRefreshCommand.Execute();
                ViewModel.IsLoading = false;
            }
        }

        /// <summary>
        /// Same as AcceptRefreshScreen for the new-task list, but exceptions are logged here
        /// instead of reaching the caller.
        /// </summary>
        private void NewRefreshScreen()
        { try
            {
            if (ViewModel != null && ViewModel.TaskView != null)
            {
                ViewModel.IsLoading = true;
                ViewModel.TaskView.NewRefreshCommand.Execute();
                ViewModel.IsLoading = false;
            }
        }
        catch (Exception ex)
        {
            Common.ErrorLogger(ex, "MainTaskFragment_RefreshScreen");
        }
        }
    }
}
