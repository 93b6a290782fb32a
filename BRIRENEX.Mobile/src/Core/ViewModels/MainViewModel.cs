/*
 * Hosts the main screen after login. Prepare stores the incoming credential. Initialize runs only
 * when that credential has a token: it publishes the credential to UserCredentialHelper and builds
 * the task, account, settings and feedback child view models directly with new, passing in the
 * shared services. It then registers for push notifications, except on the wp81 and ws platforms.
 * Registration failures are recorded with crash tracking and shown through ReportError.
 */
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.Services;
using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.Services;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    public class MainViewModel : BaseViewModel<UserCredential>
    {
        #region "Declaration"
        /// <summary>
        /// This property is separate from the base class's private NavigationService; the
        /// constructor stores the same injected instance in both.
        /// </summary>
        private IMvxNavigationService NavigationService { get; set; }
        public ITasksService TaskService { get; set; }
        public IAuthenticateService AuthenticateService { get; set; }
        public IVDBCalendarService VDBCalendarService { get; set; }
        public IEprocService EprocService { get; set; }
        public IMvxMessenger Messenger { get; set; }
        public IAzureService AzureService { get; set; }

        /// <summary>
        /// Gets or sets the name of the log utility.
        /// </summary>
        /// <value>
        /// The name of the log utility.
        /// </value>
        public ILogger LoggerDetails { get; set; }

        private TaskViewModel _taskView;
        private SettingsViewModel _settingsView;
        private FeedbackViewModel _feedbackView;
        private AccountViewModel _accountView;
        #endregion

        #region "Constructor"

        /// <summary>
        /// Gets or Sets the Task Service, Messenger, Authenciate Service, WorkPointService Service.
        /// </summary>
        public MainViewModel(ITasksService taskService, IMvxMessenger messenger, IAuthenticateService authenticateService, IVDBCalendarService vDBCalendarService, IAzureService azureService, IEprocService eprocService, IMvxNavigationService navigationService) : base(navigationService)
        {
            AuthenticateService = authenticateService;
            TaskService = taskService;
            Messenger = messenger;
            VDBCalendarService = vDBCalendarService;
            AzureService = azureService;
            EprocService = eprocService;
            NavigationService = navigationService;
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// RegisterPushCommand
        /// </summary>
        public ICommand RegisterPushCommand
        {
            get
            {
                // A new command is built on every read, and it registers using whatever credential
                // is current when it runs.
                return new MvxCommand<EventArgs>(async item =>
                {
                    await RegisterPushNotificationAsync(CurrentUserCredential).ConfigureAwait(false);
                });
            }
        }

        /// <summary>
        /// Gets or sets the TaskView Model.
        /// </summary>
        public TaskViewModel TaskView
        {
            get { return _taskView; }
            set
            {
                _taskView = value;
                RaisePropertyChanged(() => TaskView);
            }
        }
        /// <summary>
        /// Gets or sets the settingView Model.
        /// </summary>
        public SettingsViewModel SettingsView
        {
            get { return _settingsView; }
            set
            {
                _settingsView = value;
                RaisePropertyChanged(() => SettingsView);
            }
        }
        /// <summary>
        /// Gets or sets the Feedback view Model.
        /// </summary>
        public FeedbackViewModel FeedbackView
        {
            get { return _feedbackView; }
            set
            {
                _feedbackView = value;
                RaisePropertyChanged(() => FeedbackView);
            }
        }

        /// <summary>
        /// Gets or sets the Account view Model.
        /// </summary>
        public AccountViewModel AccountView
        {
            get { return _accountView; }
            set
            {
                _accountView = value;
                RaisePropertyChanged(() => AccountView);
            }
        }

        #endregion

        #region "Events"

        /// <summary>
        /// Called when [start].
        /// </summary>
        public override async System.Threading.Tasks.Task Initialize()
        {
            // With no parameter, or a credential without a token, no child view models are created
            // and the properties stay null.
            if (_parameter != null)
            {
                UserCredential userCredential = _parameter;
                if (!string.IsNullOrEmpty(userCredential.Token))
                {
                    CurrentUserCredential = userCredential;
                    // The task view receives the credential through its constructor, not through
                    // navigation, so it is not run through the Prepare and Initialize steps by
                    // this code.
                    TaskView = new TaskViewModel(TaskService, CurrentUserCredential, Messenger, AuthenticateService, VDBCalendarService, EprocService, NavigationService);
                    // Publishes the credential to a static holder that is set here when Initialize
                    // runs with a token.
                    BRIRENEX.Mobile.Helpers.UserCredentialHelper.CurrentUserCredential = CurrentUserCredential;
                    AccountView = new AccountViewModel(AuthenticateService, VDBCalendarService, EprocService, NavigationService);
                    SettingsView = new SettingsViewModel(AuthenticateService, NavigationService);
                    FeedbackView = new FeedbackViewModel(NavigationService);
                    // Push registration is skipped only for the wp81 and ws platform strings; any
                    // other value, including null, registers.
                    if (CurrentUserCredential.PlatformType != Interfaces.Platform.wp81.ToString() && CurrentUserCredential.PlatformType != Interfaces.Platform.ws.ToString())
                    {
                        // Here registration is awaited, unlike in LoginViewModel; its exceptions
                        // are caught inside, so Initialize still completes.
                        await RegisterPushNotificationAsync(userCredential).ConfigureAwait(false);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the user for push notifications.
        /// </summary>
        public async System.Threading.Tasks.Task RegisterPushNotificationAsync(UserCredential userCredential)
        {
            try
            {
                // The success callback does nothing, and errors reported by the service go to
                // ReportError.
                await AzureService.RegisterWithNotificationHubsAsync(userCredential.Username, userCredential.PushIdentifier, userCredential.SubscriberId, userCredential.PlatformType, registerResult =>
                {
                }, errorRegister =>
                {
                    ReportError(errorRegister.Message);
                    return;
                });
            }
            catch (System.Exception registerPushException)
            {
                // The crash properties come from CurrentUserCredential rather than the
                // userCredential argument; when called from Initialize both refer to the same
                // object.
                Crashes.TrackError(registerPushException, new Dictionary<string, string> {
                        { "DeviceType",CurrentUserCredential.DeviceType },
                        { "User Name", CurrentUserCredential.Username },
                        { "Source file", registerPushException.StackTrace },
                        { "Method name", "public async Task RegisterPushNotificationAsync(UserCredential userCredential)" } });
                ReportError(registerPushException.Message);
            }
        }
        #endregion
    }
}
