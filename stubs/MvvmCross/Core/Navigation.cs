// Stand-in for MvvmCross's navigation service and the presenter it hands requests to.
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    /// <summary>Shows views for view-model requests; the platform setup registers one.</summary>
    public interface IMvxViewPresenter
    {
        /// <summary>
        /// Navigate builds the view model through the loader, runs its life cycle, and then passes
        /// an instance request to the presenter registered in the container that was current when
        /// the service was built. Close and ChangePresentation go straight to that presenter.
        /// Unlike MvvmCross, no WillNavigate or DidNavigate events are raised.
        /// </summary>
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel viewModel);
    }
}

namespace MvvmCross.Navigation
{
    using MvvmCross.Presenters;

    public interface IMvxNavigationService
    {
        Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task<bool> Close(IMvxViewModel viewModel);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
    }

    public class MvxNavigationService : IMvxNavigationService
    {
        private readonly IMvxViewModelLoader _viewModelLoader;
        private readonly MvvmCross.IoC.IMvxIoCProvider _ioc = Mvx.IoCProvider;

        public MvxNavigationService(IMvxViewModelLoader viewModelLoader)
        {
            _viewModelLoader = viewModelLoader;
        }

        /// <summary>The presenter of the container this service was made in.</summary>
        private IMvxViewPresenter Presenter => _ioc.Resolve<IMvxViewPresenter>();

        public Task<bool> Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter> =>
            Show(_viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), null, param));

        public Task<bool> Navigate<TViewModel>() where TViewModel : IMvxViewModel =>
            Show(_viewModelLoader.LoadViewModel(new MvxViewModelRequest(typeof(TViewModel)), null));

        private Task<bool> Show(IMvxViewModel viewModel) => Presenter.Show(new MvxViewModelInstanceRequest(viewModel));

        public Task<bool> Close(IMvxViewModel viewModel) => Presenter.Close(viewModel);

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Presenter.ChangePresentation(hint);
    }
}
