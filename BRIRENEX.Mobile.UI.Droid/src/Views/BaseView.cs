using BRIRENEX.Mobile.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    /// <summary>
    /// Base of the screens whose view model takes a navigation parameter: gives the typed
    /// ViewModel, as BaseActivityView does for parameterless ones.
    /// </summary>
    public abstract class BaseView<TViewModel, TParameter> : MvxAppCompatActivity
        where TViewModel : BaseViewModel<TParameter> where TParameter : class, new()
    {
        public new TViewModel ViewModel
        {
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
