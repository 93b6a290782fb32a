/*
 * Sends the user to the app's store page through the MvvmCross web browser task when the view is
 * created. On resume, it replaces itself in feedback_container with a FeedbackGeneralFragment
 * sharing the same ViewModel and resets FeedbackView.spinner to its first entry. OnResume also
 * runs straight after creation, so the swap happens as soon as this fragment is shown.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Fragment = AndroidX.Fragment.App.Fragment;

using MvvmCross.Plugin.WebBrowser.Platforms.Android;
using MvvmCross.Plugin.WebBrowser;

namespace BRIRENEX.Mobile.UI.Droid
{
	[Activity (Label = "Feedback Rate BRIRENEX", NoHistory = false, Icon = "@drawable/icon", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize )]			
	public class FeedbackRateFragment : MvvmCross.Droid.Support.V4.MvxFragment
	{
		private AndroidX.Fragment.App.FragmentTransaction ft;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			RetainInstance = true;
		}
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			IMvxWebBrowserTask webBrowserTask = new MvxWebBrowserTask();
			webBrowserTask.ShowWebPage("https://play.google.com/store/apps/details?id=garveno.brirenex.notification&hl=en");

			return base.OnCreateView(inflater, container, savedInstanceState);
		}

		public override void OnResume()
		{
			var feedbackGeneralFragment = new FeedbackGeneralFragment();
			// Passing the ViewModel on keeps the general feedback screen bound to the same data.
			feedbackGeneralFragment.ViewModel = ViewModel;


			ft = FragmentManager.BeginTransaction();
			ft.Replace(Resource.Id.feedback_container, feedbackGeneralFragment);
			ft.Commit();

			// Selecting index 0 puts the feedback-type spinner back to match the general fragment
			// now shown.
			FeedbackView.spinner.SetSelection(0);
			base.OnResume();
		}

	}
}
