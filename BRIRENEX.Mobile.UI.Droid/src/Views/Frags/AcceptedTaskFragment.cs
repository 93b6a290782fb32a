/*
 * Shows the accepted-task list bound to a TaskViewModel, with pull-to-refresh on both the list and
 * its empty view, an options menu that depends on screen size, loading more when the list is
 * scrolled to its end, and opening details on tap. State is shared through statics: the item
 * listener writes clickPosition and the star menu item reads it, DroidConstants.IsBusy stops
 * overlapping refreshes, and Common.newClick/acceptClick pick the refresh command on tablets. The
 * view model's PropertyChanged events drive the progress HUD and the refresh spinners, and on
 * tablets they open or clear the detail pane after a load.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidHUD;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.IoC;
using SwipeRefreshLayout = AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.UI.Droid.Utilities;
using Java.Lang;
using BRIRENEX.Mobile.Core.Services;
using static Android.Renderscripts.ScriptIntrinsicConvolve3x3;
using Exception = Java.Lang.Exception;
using String = Java.Lang.String;

namespace BRIRENEX.Mobile.UI.Droid.Views.Frags
{
    /// <summary>
    /// Register fixes the Java-side class name of this fragment instead of a generated one.
    /// </summary>
    [Register("brirenex.mobile.ui.droid.views.frags.AcceptedTaskFragment")]
    [MvxUnconventional]
    public class AcceptedTaskFragment : MvxFragment
    {
        MvxListView mvxListView;
        TextView emptyTextAccept;
        SwipeRefreshLayout emptyListRefresher;
        SwipeRefreshLayout refresher;
        /// <summary>
        /// Snapshot of the list size, taken each time scrolling stops.
        /// </summary>
        int TotalAcceptedTaskCount;
        bool isOrientationChanging;
        /// <summary>
        /// Static, so it is shared by every instance; the list click listener writes it and the
        /// star menu item reads it.
        /// </summary>
        public static int clickPosition;
        /// <summary>
        /// Filled only in the empty-list branch of ChangeEmptyValue.
        /// </summary>
        string fetchingData;
        

        public AcceptedTaskFragment()
            : base()
        {
            // Keeps this object and its fields across activity recreation such as rotation, while
            // the view is still rebuilt each time.
            RetainInstance = true;
        }

        /// <summary>
        /// Hides the untyped base property; the cast throws if a view model of another type was
        /// assigned.
        /// </summary>
        public new TaskViewModel ViewModel
        {
            get { return (TaskViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this, Android never calls OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clearing first drops items already in the menu, so tablets show only the star item
            // and phones only refresh and account.
            if (IsTablet(this))
            {
              
               menu.Clear();
               menu.Add(1, Resource.Id.assignMetod, 4, String.Format(Application.Context.GetString(Resource.String.Star_Translation))).SetIcon(Resource.Drawable.star_blue).SetShowAsAction(ShowAsAction.Always); 
            }
            else
            {
                menu.Clear();            
                menu.Add(1, Resource.Id.item_refresh, 0, String.Format(Application.Context.GetString(Resource.String.Refresh))).SetIcon(Resource.Drawable.refresh).SetShowAsAction(ShowAsAction.Always);

                menu.Add(1, Resource.Id.item_account, 1, String.Format(Application.Context.GetString(Resource.String.Account))).SetIcon(Resource.Drawable.account).SetShowAsAction(ShowAsAction.Always);
              
            }
        }
        private bool IsTablet(AcceptedTaskFragment fragment)
        {
            // The mask keeps only the size bits, so large and xlarge screens count as tablets and
            // small or normal screens do not.
            return (fragment.Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask) >= ScreenLayout.SizeLarge;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            switch (item.ItemId)
            {
                case Resource.Id.item_refresh:

                    DroidConstants.isBackFromDetail = false;
                    // Skipped while a load runs, so repeated taps don't queue requests; the HUD
                    // hides itself after 30 seconds if nothing dismisses it.
                    if (!ViewModel.IsLoading)
                    {
                        AndHUD.Shared.Show(this.Activity, String.Format(Application.Context.GetString(Resource.String.Fetching_Data)), timeout: TimeSpan.FromSeconds(30));
                        RefreshScreen();
                    }
                    return true;
                case Resource.Id.item_account:
                    DroidConstants.isBackFromDetail = false;
                    // Cleared so that a stale busy flag can't block pull-to-refresh when the user
                    // comes back.
                    DroidConstants.IsBusy = false;
                    ViewModel.AccountCommand.Execute(null);
                    return true;
                case Resource.Id.assignMetod:
                   
                    // Uses the position from the most recent list tap (0 before any tap); a
                    // position past the end of the list, e.g. an empty list, does nothing.
                    if (ViewModel != null && clickPosition < ViewModel.TaskAcceptedList.Count)
                    {
                        ViewModel.GetTaskDetailsForTranslateCommand.Execute(ViewModel.TaskAcceptedList[clickPosition]);
                    }
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded; BindingInflate builds the view so the layout's
            // MvvmCross bindings use this fragment's binding context.
            View ignored = base.OnCreateView(inflater, container, savedInstanceState);

            View view = this.BindingInflate(Resource.Layout.AcceptedTaskFragment, null);
            
            emptyTextAccept = view.FindViewById<TextView>(Resource.Id.acceptEmptyList);

            mvxListView = view.FindViewById<MvxListView>(Resource.Id.accetedTaskList);
            // The empty view is itself a SwipeRefreshLayout, so pull-to-refresh still works when
            // there are no tasks.
            mvxListView.EmptyView = view.FindViewById(Resource.Id.emptyPendingView);

            mvxListView.Clickable = true;
            // A tap opens the task details through this listener.
            mvxListView.OnItemClickListener = new onListClickListener(this);
                      
            ListView listView = view.FindViewById<ListView>(Resource.Id.accetedTaskList);
            mvxListView.SetSelector(Resource.Color.my_primary_dark);
            // An alpha of 20 out of 255 makes the pressed highlight faint.
            mvxListView.Selector.SetAlpha(20);
            mvxListView.ScrollStateChanged += ScrollStateChanged;

            refresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.fragment_refresh);
            refresher.SetColorScheme(Resource.Color.my_primary_dark, Resource.Color.my_accent, Resource.Color.my_primary_dark, Resource.Color.my_accent);
            // IsBusy is set before refreshing and is cleared in HandlePropertyChangeEvent once
            // IsLoading turns false, so a second pull during a load starts nothing.
            refresher.Refresh += delegate
            {
                if (!DroidConstants.IsBusy)
                {
                    DroidConstants.IsBusy = true;
                    RefreshScreen();
                }
            };

            emptyListRefresher = view.FindViewById<SwipeRefreshLayout>(Resource.Id.emptyPendingView);
            emptyListRefresher.SetColorScheme(Resource.Color.my_primary_dark, Resource.Color.my_accent, Resource.Color.my_primary_dark, Resource.Color.my_accent);
            emptyListRefresher.Refresh += delegate
            {
                if (!DroidConstants.IsBusy)
                {
                    DroidConstants.IsBusy = true;
                    RefreshScreen();
                }
            };

            var set = this.CreateBindingSet<AcceptedTaskFragment, TaskViewModel>();

            set.Apply();
            // Unsubscribed in OnDestroyView, so a retained instance whose view is recreated holds
            // one handler.
            ViewModel.PropertyChanged += HandlePropertyChangeEvent;
            // Sets the empty-state text for the view model's current state.
            ChangeEmptyValue();
            return view;
        }

        public override void OnDestroyView()
        {
            ViewModel.PropertyChanged -= HandlePropertyChangeEvent;
            base.OnDestroyView();
        }

        /// <summary>
        /// Opens AccountView as a separate task, asking for an adjacent window in split-screen, and
        /// with MultipleTask a new task is made even if one already exists.
        /// </summary>
        private void StartNewActivity(object sender, EventArgs e)
        {
            Intent i = new Intent(Activity, typeof(AccountView));
            i.AddFlags(ActivityFlags.LaunchAdjacent);
            i.AddFlags(ActivityFlags.NewTask);
            i.AddFlags(ActivityFlags.MultipleTask);
            StartActivity(i);
        }
        /// <summary>
        /// On tablets newClick is checked before acceptClick, and if neither is set nothing runs;
        /// phones always refresh the accepted list. A null view model does nothing.
        /// </summary>
        public void RefreshScreen()
        {
            if (ViewModel != null)
            {
                if (Common.IsTablet(this.Context))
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
                    ViewModel.AcceptRefreshCommand.Execute(null);
                }
            }
        }


        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
        }

        public override void OnDetach()
        {
            base.OnDetach();

            isOrientationChanging = true;
            // The HUD is dismissed only when no load is running, so a HUD shown during a load
            // stays up.
            if (!ViewModel.IsLoading)
            {
                AndHUD.Shared.Dismiss(this.Activity);
            }
        }

        /// <summary>
        /// IsLoading turning false clears the busy flag, stops both spinners, updates the empty
        /// text and dismisses the HUD, and IsLoading turning true shows the HUD. After the accepted
        /// list loads on a tablet with acceptClick set, a list with items opens its first task and
        /// an empty list clears the detail pane.
        /// </summary>
        void HandlePropertyChangeEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsLoading")
            {
                if (!ViewModel.IsLoading)
                {
                    DroidConstants.IsBusy = false;
                    refresher.Refreshing = false;
                    emptyListRefresher.Refreshing = false;
                    ChangeEmptyValue();
                    AndHUD.Shared.Dismiss(this.Activity);
                }
                else if (ViewModel.IsLoading)
                {

                    AndHUD.Shared.Show(this.Activity, String.Format(Application.Context.GetString(Resource.String.Fetching_Data)), timeout: TimeSpan.FromSeconds(30));
                }
            }
            if (e.PropertyName == "IsAcceptedListLoaded" && ViewModel.TaskAcceptedList.Count > 0 && ViewModel.IsAcceptedListLoaded)
            {
                if (IsTablet(this) && Common.acceptClick)
                {
                    // closeDrawer is false only while ShowDetailCommand runs, then restored.
                    Common.closeDrawer = false;
                    ViewModel.ShowDetailCommand.Execute(ViewModel.TaskAcceptedList[0]);
                    Common.closeDrawer = true;
                    // If this setter raises PropertyChanged again, the flag is now false and the
                    // count is above zero, so neither branch matches and the handler does not
                    // loop.
                    ViewModel.IsAcceptedListLoaded = false;
                }
            }
            else if (e.PropertyName == "IsAcceptedListLoaded" && ViewModel.TaskAcceptedList.Count == 0 && Common.acceptClick && Common.IsTablet(this.Context))
            {
                MainView.MainViewStatic.DetailView(null);
            }


        }
        /// <summary>
        /// With an empty list the text changes only when no load is running, so a message shown
        /// during a load stays until the IsLoading handler calls this again.
        /// </summary>
        private void ChangeEmptyValue()
        {
            if (ViewModel.TaskAcceptedList.Count <= 0)
            {
                string emptyset = String.Format(GetString(Resource.String.No_Tasks_To_Show));
                fetchingData = String.Format(GetString(Resource.String.Fetching_Data));
                if (!ViewModel.IsLoading)
                {
                    emptyTextAccept.Text = emptyset;
                }
            }
            else
            {
                if (!ViewModel.IsLoading)
                {
                    emptyTextAccept.Text = fetchingData;
                }
            }
        }
        void ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            // Example: with 20 tasks, once scrolling stops with position 19 as the last visible
            // row, the next page is requested.
            if (e.ScrollState == ScrollState.Idle)
            {
                TotalAcceptedTaskCount = ViewModel.TaskAcceptedList.Count;

                int lastitemPosi = mvxListView.LastVisiblePosition;

                if (TotalAcceptedTaskCount - 1 == lastitemPosi)
                {
                    DroidConstants.IsBusy = false;
                    // The busy flag is cleared first, and the scroll event args are passed as the
                    // command parameter.
                    ViewModel.LoadAcceptedTaskCommand.Execute(e);
                }
            }
        }

        /// <summary>
        /// Keeps a reference to the fragment so taps reach its view model.
        /// </summary>
        public class onListClickListener : Java.Lang.Object, AdapterView.IOnItemClickListener
        {
            AcceptedTaskFragment acceptedTaskFragment = null;
            public onListClickListener(AcceptedTaskFragment _acceptedTaskFragment)
            {
                acceptedTaskFragment = _acceptedTaskFragment;
            }

            public void OnItemClick(AdapterView parent, View view, int position, long id)
            {
                clickPosition = position;
                // The adapter position is used directly as an index into TaskAcceptedList.
                acceptedTaskFragment.ViewModel.ShowDetailCommand.Execute(acceptedTaskFragment.ViewModel.TaskAcceptedList[position]);
            }
        }


    }

    /// <summary>
    /// Wraps a C# Action as an Android dialog dismiss listener; the Java.Lang.Object base is what
    /// lets it implement the Java interface, and each dismiss runs the action once.
    /// </summary>
    public sealed class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
    {
        readonly Action action;

        public OnDismissListener(Action action)
        {
            this.action = action;
        }

        public void OnDismiss(IDialogInterface dialog)
        {
            action();
        }
    }
}
