/*
 * Abstract base for Android views bound to AvailabilityViewModel and its NavigationSettings,
 * adding nothing to BaseView.
 */
using BRIRENEX.Mobile.Core.ViewModels;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    public abstract class BaseAvailabilityView : BaseView<AvailabilityViewModel, AvailabilityViewModel.NavigationSettings>
    {
        protected BaseAvailabilityView()
        {

        }
    }
}
