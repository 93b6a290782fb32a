using Android.Content;
using Android.Util;
using Android.Views;
using BRIRENEX.Mobile.Core.ViewModels;
using MvvmCross.Platforms.Android.Views;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
	/// <summary>
	/// Serves the purpose of initializing the ViewModel Type in the Base...View to provide easy access to the ViewModel of the coresponding type
	/// </summary>
	/// <typeparam name="TViewModel">ViewModel Type for the View</typeparam>
	public abstract class BaseActivityView<TViewModel> : MvxActivity where TViewModel : BaseViewModel<object>
	{
		/// <summary>
		/// Casts the MvvmCross ViewModel to the typed one. The cast throws if the bound ViewModel
		/// is of another type.
		/// </summary>
		public new TViewModel ViewModel
		{
			get { return (TViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		public override View OnCreateView(string name, Context context, IAttributeSet attrs)
		{
			return base.OnCreateView(name, context, attrs);
		}
	}
}
