/*
 * Drives a loading HUD, and optionally a SwipeRefreshLayout, from one bindable IsLoading flag.
 * Setting it true marks the loading state and posts a HUD show to the main looper unless
 * DroidConstants.IsBusy is set. Setting it false posts the dismissal; when a refresher was given,
 * it also stops the refresher's spinner and clears IsBusy.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidHUD;
using AndroidX.SwipeRefreshLayout.Widget;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
namespace BRIRENEX.Mobile.UI.Droid.Utilities
{
    public class BindableProgress
    {
        private SwipeRefreshLayout refresher;
        private readonly Context _context;
		private ProgressDialog _dialog;

		private string loadingText = Java.Lang.String.Format(Application.Context.GetString(Resource.String.htmlloaderwaitmessage));

		public BindableProgress(Context context, SwipeRefreshLayout swipeRefreshLayout)
		{
			_context = context;
			refresher = swipeRefreshLayout;
		}
		public BindableProgress(Context context)
		{
			_context = context;
		}

		public bool IsLoading
		{
			// The ProgressDialog is never shown; whether it exists is all that records the loading
			// state.
			get { return _dialog != null; }
			set
            {
                // Setting the current value again does nothing, so a second true cannot show a
                // second HUD.
                if (value == IsLoading)
                {
                    return;
                }

                if (value)
				{
					_dialog = new ProgressDialog(_context);

                    if ((!DroidConstants.IsBusy))
                    {
						new Handler(Looper.MainLooper).Post(() =>
						{
							// The HUD closes on its own after 45 seconds even if IsLoading is
							// never set back to false.
							AndHUD.Shared.Show(_context, loadingText, -1, MaskType.Black, TimeSpan.FromSeconds(45));
						});
							
                    }
                    
				}
				else
				{
                    // Show and dismiss are posted in order to the main thread, which alone may touch
                    // the views.
                    _dialog = null;
                    new Handler(Looper.MainLooper).Post(() =>
					{
						AndHUD.Shared.Dismiss(_context);

						if (refresher != null)
						{
							refresher.Refreshing = false;
                            DroidConstants.IsBusy = false;
						}
					});
				}
			}
		}
    }
}
