/*
 * Shows the rejected-task list of a TaskViewModel, keeps its empty-list text in step with loading,
 * and raises a reject alert dialog when the view model asks for it. The static
 * Common.IsRejectAlertPopupShow flag marks a dialog as showing: ShowRejectAlertPopup opens no
 * second dialog while it is true, the dialog's close and dismiss handlers clear it, and
 * OnCreateView reopens the dialog when the flag is still set from a previous view. The options
 * menu and RefreshScreen behave differently on tablets and phones.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidHUD;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.UI.Droid.Utilities;


namespace BRIRENEX.Mobile.UI.Droid.Views.Frags
{
    [MvxUnconventional]
    [Register("brirenex.mobile.ui.droid.views.frags.RejectedTaskFragment")]
    public class RejectedTaskFragment : MvvmCross.Droid.Support.V4.MvxFragment
    {
        private MvxListView mvxListView;
        private TextView emptyTextReject;
        private bool isOrientationChanging;
      
        /// <summary>
        /// Built in OnCreateView and reused to create a fresh dialog on each ShowRejectAlertPopup
        /// call.
        /// </summary>
        private AlertDialog.Builder rejectAlertBuilder;
        public RejectedTaskFragment()
        {
            RetainInstance = true;
        }
        public new TaskViewModel ViewModel
        {
            get => (TaskViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Without this, Android does not call OnCreateOptionsMenu for this fragment.
            HasOptionsMenu = true;
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Clear removes every item already in the shared menu, so tablets show no items and
            // phones get a single account icon shown as an action.
            if (IsTablet(this))
            {
                menu.Clear();
            }
            else
            {
                menu.Clear();
                menu.Add(1, Resource.Id.menu_accountview, 0,
                    string.Format(Application.Context.GetString(Resource.String.eServices_iBRIRENEX_TMZ_String0023)))
                    .SetIcon(Resource.Drawable.ic_account)
                    .SetShowAsAction(ShowAsAction.Always);
            }
        }
        private bool IsTablet(RejectedTaskFragment fragment)
        {
            // SizeMask isolates the screen size bits; large and xlarge screens count as tablets,
            // normal and small ones do not.
            return (fragment.Resources.Configuration.ScreenLayout &
                    global::Android.Content.Res.ScreenLayout.SizeMask) >= global::Android.Content.Res.ScreenLayout.SizeLarge;
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Both items reset the same two DroidConstants flags before acting; any other item
                // goes to the base class.
                case Resource.Id.menu_accountview:
                    DroidConstants.isBackFromDetail = false;
                    DroidConstants.IsBusy = false;
                    ViewModel.AccountCommand.Execute(null);
                    return true;
                case Resource.Id.menu_refresh:
                    DroidConstants.isBackFromDetail = false;
                    DroidConstants.IsBusy = false;
                    RefreshScreen();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// On tablets the static tab flags pick the command: newClick runs the new-list refresh,
        /// otherwise acceptClick runs the accepted one, and with both false, as after
        /// MainTaskFragment selects the Rejected tab, no command runs. Phones run RefreshCommand.
        /// </summary>
        public void RefreshScreen()
        {
            if (ViewModel != null)
            {
                if (Common.IsTablet(this.Context))
                {
                    if (Common.newClick)
                    {
                        ViewModel.NewRefreshCommand.Execute();
                    }
                    else if (Common.acceptClick)
                    {
                        ViewModel.AcceptRefreshCommand.Execute();
                    }
                }
                else
                {
                    ViewModel.RefreshCommand.Execute();
                }
            }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var root = this.BindingInflate(Resource.Layout.fragment_rejectedtask, null);

            emptyTextReject = root.FindViewById<TextView>(Resource.Id.emptyListTextReject);


            mvxListView = root.FindViewById<MvxListView>(Resource.Id.listviewreject);
            // The list shows the nodatareject view while it has no items.
            mvxListView.EmptyView = root.FindViewById(Resource.Id.nodatareject);
            mvxListView.Clickable = true;
            mvxListView.SetSelector(Resource.Color.common_google_signin_btn_text_dark_pressed);
            // Alpha 20 out of 255 gives the press highlight about 8 percent opacity.
            mvxListView.Selector.SetAlpha(20);

            var bindingSet = this.CreateBindingSet<RejectedTaskFragment, TaskViewModel>();            
            bindingSet.Apply();
            // Subscribes on each view creation and unsubscribes in OnDestroyView; the handler
            // updates the empty text and raises the reject popup.
            ViewModel.PropertyChanged += HandlePropertyChangeEvent;
            // Called once here so the empty text matches the current list before any IsLoading
            // change arrives.
            ChangeEmptyValue();

            try
            {
                ILanguageDetail service = Mvx.IoCProvider.Resolve<ILanguageDetail>();
                string appLanguage = service.GetAppLanguage();
                // CultureInfo throws for an unknown language name; any failure in this block is
                // logged and the popup flag cleared, so the reopen check below is skipped.
                var language = new System.Globalization.CultureInfo(appLanguage);

                rejectAlertBuilder = new AlertDialog.Builder(this.Context);
                rejectAlertBuilder.SetTitle(Resource.String.strTitleEventListener);
                rejectAlertBuilder.SetMessage(Core.ViewModels.BaseViewModel<object>.TranslationManager.Translate("Task Details cannot be shown because you have rejected this task.", language));
                rejectAlertBuilder.SetNegativeButton(Resource.String.eServices_iBRIRENEX_TMZ_IDS_CLOSE, (s, e) =>
                {
                    Common.IsRejectAlertPopupShow = false;
                });
                // AlertDialog.Builder.SetOnDismissListener exists only from API 17, above Jelly
                // Bean; on older versions the dialog is made non-cancelable, so it closes through
                // the Close button, which also clears the flag.
                if (Android.OS.Build.VERSION.SdkInt > BuildVersionCodes.JellyBean)
                {
                    rejectAlertBuilder.SetOnDismissListener(new OnDismissListener(() =>
                    {
                        Common.IsRejectAlertPopupShow = false;
                    }));
                }
                else
                {
                    rejectAlertBuilder.SetCancelable(false);
                }

            }
            catch (Exception ex)
            {
                Common.IsRejectAlertPopupShow = false;
                Common.ErrorLogger(ex, "RejectedTaskFragment_OnCreateView_Create Reject Alert Popup");
            }

            // A flag still true from an earlier view, such as a dialog open before rotation, is
            // cleared first, because ShowRejectAlertPopup opens a dialog only when the flag is
            // false.
            if (Common.IsRejectAlertPopupShow)
            {
                Common.IsRejectAlertPopupShow = false;
                ShowRejectAlertPopup();
            }


            return root;
        }
        public override void OnDestroyView()
        {
            // Pairs with the subscription in OnCreateView, so repeated view creations do not stack
            // handlers on the retained view model and the handler stops touching views of the
            // destroyed layout.
            ViewModel.PropertyChanged -= HandlePropertyChangeEvent;
            base.OnDestroyView();
        }
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
        }
        public override void OnDetach()
        {
            base.OnDetach();
            isOrientationChanging = true;
            // The progress HUD is dismissed on detach only when no load is running.
            if (!ViewModel.IsLoading)
            {
                AndHUD.Shared.Dismiss(this.Activity);
            }
        }

        private void HandlePropertyChangeEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsLoading")
            {
                if (!ViewModel.IsLoading) { DroidConstants.IsBusy = false; ChangeEmptyValue(); }
            }
            else if (e.PropertyName == "ShowRejectPopup")
            {
                if (ViewModel.ShowRejectPopup)
                {
                    ShowRejectAlertPopup();
                    // Resetting to false raises PropertyChanged again, and the false value is
                    // ignored on that pass.
                    ViewModel.ShowRejectPopup = false;
                }
            }
        }
        private void ChangeEmptyValue()
        {

            // Count is never negative, so this is the empty-list case; either way the text is left
            // unchanged while loading, which keeps the previous message on screen.
            if (ViewModel.TaskRejectedList.Count<=0)
            {
                var rejectemptytext = string.Format(GetString(Resource.String.eServices_iBRIRENEX_TMZ_String0012));
                if (!ViewModel.IsLoading)
                    emptyTextReject.Text = rejectemptytext;
            }
            else
            {
                var rejectemptytext = string.Format(GetString(Resource.String.eServices_iBRIRENEX_TMZ_String0022));
                if (!ViewModel.IsLoading)
                    emptyTextReject.Text = rejectemptytext;
            }
        }
        private void ShowRejectAlertPopup()
        {            
            if (!Common.IsRejectAlertPopupShow)
            {
                Common.IsRejectAlertPopupShow = true;
                // Sets the Close button again before Create, so each new dialog's Close clears the
                // flag.
                rejectAlertBuilder.SetNegativeButton(Resource.String.eServices_iBRIRENEX_TMZ_IDS_CLOSE, (s, e) =>
                {
                    Common.IsRejectAlertPopupShow = false;
                });
                var rejectAlertDialog =  rejectAlertBuilder.Create();
                rejectAlertDialog.Show();
            }

        }
    }
}
