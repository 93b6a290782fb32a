/*
 * Gives the notification screen two commands. One loads the saved credential and opens the main
 * screen with it; the other opens the login screen. Neither clears the back stack, unlike
 * ShowViewModelAndClearBackStack in the base class.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Windows.Input;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.DataSaver;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    public class NotificationViewModel : BaseViewModel<object>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly CredentialSaver _credentialSaver = new CredentialSaver();
        public NotificationViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            _navigationService = navigationService;
        }

        public ICommand NavigateToMainViewCommand
        {
            get
            {
                return new MvxCommand(CallMainView);
            }
        }

        private void CallMainView()
        {
            UserCredential userCredential;
            // MainViewModel builds its content only when the loaded credential has a non-empty
            // token. The token stays empty in storage after LoginViewModel.Init until Authenticate
            // saves a new one.
            _credentialSaver.RequestAsyncLoad(out userCredential);
            CurrentUserCredential = userCredential;
            _navigationService.Navigate<MainViewModel, UserCredential>(CurrentUserCredential);
        }

        public ICommand NavigateToLoginViewCommand
        {
            get
            {
                return new MvxCommand(CallLoginView);
            }
        }

        private void CallLoginView()
        {
            _navigationService.Navigate<LoginViewModel, object>(new object());
        }
    }
}
