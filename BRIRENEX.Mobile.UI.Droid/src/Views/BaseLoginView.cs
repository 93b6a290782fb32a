/*
 * Abstract base for login screens that binds the activity to LoginViewModel.
 */
using BRIRENEX.Mobile.Core.ViewModels;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    public abstract class BaseLoginView : BaseActivityView<LoginViewModel>
    {
        protected BaseLoginView()
        {

        }
    }
}
