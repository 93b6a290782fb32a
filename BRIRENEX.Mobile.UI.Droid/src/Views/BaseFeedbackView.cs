using BRIRENEX.Mobile.Core.ViewModels;

namespace BRIRENEX.Mobile.UI.Droid.Views
{
    /// <summary>
    /// Shared base for feedback screens, bound to FeedbackViewModel.
    /// </summary>
    public abstract class BaseFeedbackView : BaseView<FeedbackViewModel, FeedbackViewModel.FeedbackSettings>
    {
    }
}
