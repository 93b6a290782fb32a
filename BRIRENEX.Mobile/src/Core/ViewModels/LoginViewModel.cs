/*
 * Handles sign-in. Init loads the saved credential, clears its password, token and save flag,
 * fills a default username prefix and tenant when they are empty, and saves it back. Authenticate
 * validates the form, then calls AuthenticateService with a success callback and an error
 * callback. On success the callback stores the returned credential, stamps the device platform and
 * type, encrypts the password when it is to be saved, persists the result and starts push
 * registration without waiting. It then opens MainViewModel on phones or TaskTypeListViewModel
 * otherwise, clearing the back stack. Failures are reported through ReportError and crash
 * tracking.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows.Input;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.Resources;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.Services;
using Xamarin;
using static BRIRENEX.Mobile.Constants;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel<object>
    {
        #region "Declaration"

        public IAuthenticateService AuthenticateService { get; set; }

        public IAzureService AzureService { get; set; }

        public IDeviceDetails DeviceDetails { get; set; }
        /// <summary>
        /// This saver is separate from the base class's private saver, which only SetAppRateStatus
        /// uses.
        /// </summary>
        private readonly CredentialSaver _credentialSaver = new CredentialSaver();

        /// <summary>
        /// Cached by the AuthenticateCommand getter, so bindings always receive the same instance.
        /// </summary>
        private MvxCommand _authenticateCommand;
        readonly IMvxWebBrowserTask _webBrowser;

        private bool _rememberMe;
        /// <summary>
        /// Holds the most recently encrypted password, which is also written into
        /// CurrentUserCredential.Password before saving.
        /// </summary>
        private string _encryptedPassword;

        public bool RememberMe
        {
            get { return _rememberMe; }
            set
            {
                _rememberMe = value;
                RaisePropertyChanged(() => RememberMe);
            }
        }

        #endregion

        #region "Constructor"

        /// <summary>
        /// Gets or Sets the Authenticate Service.
        /// Gets or Sets the Azure Service.
        ///  Gets or Sets the Device Info.
        ///  <param>The Web Brower.</param>
        /// </summary>
        public LoginViewModel(IAuthenticateService authenticateService, IAzureService azureService, IDeviceDetails deviceDetails, IMvxWebBrowserTask WebBrowser, IMvxNavigationService navigationService) : base(navigationService)
        {
            // Unlike the navigation service checked in the base constructor, these dependencies
            // are stored without null checks.
            AuthenticateService = authenticateService;
            AzureService = azureService;
            DeviceDetails = deviceDetails;
            _webBrowser = WebBrowser;
        }

        #endregion

        #region "Commands"

        /// <summary>
        /// Using Authentication Command, the user can login to the main page
        /// </summary>
        public ICommand AuthenticateCommand
        {
            get
            {
                _authenticateCommand = _authenticateCommand ?? new MvxCommand(Authenticate);
                return _authenticateCommand;
            }
        }

        public ICommand ClickHereCommand
        {
            get
            {
                // A new command is created on every read of this property.
                return new MvxCommand(() => _webBrowser.ShowWebPage("https://partners.vendor.example/WorkWithUs/Introduction.aspx"));
            }
        }
        #endregion

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public async Task Init()
        {
            
            // This placeholder is replaced two lines later by the loaded credential.
            CurrentUserCredential = new UserCredential();
            UserCredential userCredential;
            // The lines after this dereference the loaded credential, so the load must produce a
            // non-null object.
            _credentialSaver.RequestAsyncLoad(out userCredential);
            CurrentUserCredential = userCredential;
            // Password, token and the save flag are cleared, and the credential is saved back at
            // the end, so the stored copy holds none of them after Init. A credential loaded
            // later, as NotificationViewModel does, therefore has an empty token until
            // Authenticate saves a new one.
            CurrentUserCredential.Password = string.Empty;
            CurrentUserCredential.Token = string.Empty;
            CurrentUserCredential.IsSavePassword = false;
            // Default username and tenant are filled in only when the stored values are null or
            // empty; existing values are kept.
            if (String.IsNullOrEmpty(CurrentUserCredential.Username))
            {
                CurrentUserCredential.Username = "Fabnet\\";
            }
            if (String.IsNullOrEmpty(CurrentUserCredential.Tenant))
            {
                CurrentUserCredential.Tenant = "Fabrikam";
            }
            _credentialSaver.RequestAsyncSave(CurrentUserCredential);
        }

        /// <summary>
        /// Registers the user for push notifications.
        /// </summary>
        public async Task RegisterPushNotificationAsync(UserCredential userCredential)
        {
            try
            {
                // The success callback does nothing. The error callback passes the message to
                // ReportError, and its return only ends that lambda.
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
                // Exceptions thrown by the registration call itself are sent to Insights as
                // warnings, and the loading indicator is turned off before the message is shown.
                Insights.Report(registerPushException, new Dictionary<string, string> {
                    { "Platform", userCredential.PlatformType },
                    { "Source file", registerPushException.StackTrace },
                    { "Method name", "public async Task RegisterPushNotificationAsync(UserCredential userCredential)" } }, Xamarin.Insights.Severity.Warning);
                IsLoading = false;
                ReportError(registerPushException.Message);
            }

        }

        /// <summary>
        /// Authorizes this instance.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed.")]
        public async Task Authorize()
        {
            try
            {
                // The navigation runs on a thread-pool thread through Task.Run, and any exception
                // it throws comes back through the await into the catch below.
                await Task.Run(() =>
                {
                    this.ShowViewModelAndClearBackStack<MainViewModel, UserCredential>(CurrentUserCredential);
                });
            }
            catch (System.Exception loginException)
            {
                IsLoading = false;
                ReportError(loginException.Message);
            }
        }


        /// <summary>
        ///Using Authenticate Service, the user can get the login credentials.
        /// </summary>
        public async void Authenticate()
        {
            // Messages are appended in order, so with both fields empty the reported text is
            // "Validation: Username is required!\r\nPassword is required!\r\n".
            string validationMessage = "";
            if (string.IsNullOrEmpty(CurrentUserCredential.Username))
                validationMessage += "Username is required!" + "\r\n";

            if (string.IsNullOrEmpty(CurrentUserCredential.Password))
                validationMessage += "Password is required!" + "\r\n";

            if (validationMessage.Length > 0)
            {
                ReportError(string.Format("Validation: {0}", validationMessage));
                return;
            }

            try
            {
                // Each path below turns the indicator off again: the success callback, the error
                // callback and the catch block.
                IsLoading = true;

                await AuthenticateService.AuthenticateAsync(CurrentUserCredential, result =>
                {
                    IsLoading = false;
                    // The returned credential replaces the one typed in, and the device platform
                    // and type are then written onto it as strings that later code compares with
                    // Platform and DeviceType names.
                    CurrentUserCredential = result;
                    CurrentUserCredential.PlatformType = DeviceDetails.Platform.ToString();
                    CurrentUserCredential.DeviceType = DeviceDetails.DeviceType.ToString();
                    // When the password is to be saved, it is replaced by its encrypted form
                    // before saving, so both the stored copy and the credential passed to the next
                    // view model hold the encrypted value.
                    if (CurrentUserCredential.IsSavePassword)
                    {
                        _encryptedPassword = EncryptPassword(CurrentUserCredential.Password);
                        CurrentUserCredential.Password = _encryptedPassword;
                    }
                    _credentialSaver.RequestAsyncSave(CurrentUserCredential);
                    // The returned task is not awaited, so navigation goes ahead while
                    // registration is still running; registration errors are handled inside
                    // RegisterPushNotificationAsync.
                    RegisterPushNotificationAsync(CurrentUserCredential).ConfigureAwait(false);
                    // Only the exact string for DeviceType.Phone opens MainViewModel; any other
                    // device type opens TaskTypeListViewModel, and both routes clear the back
                    // stack.
                    if (CurrentUserCredential.DeviceType == Interfaces.DeviceType.Phone.ToString())
                    {
                        this.ShowViewModelAndClearBackStack<MainViewModel, UserCredential>(CurrentUserCredential);
                        IsDroidNavigation = true;
                    }
                    else
                    {

                        this.ShowViewModelAndClearBackStack<TaskTypeListViewModel, UserCredential>(CurrentUserCredential);
                        IsDroidNavigation = true;
                    }
                    
                    Analytics.TrackEvent("Login Successful", new Dictionary<string, string> {
                                { "User Name", CurrentUserCredential.Username },
                                { "Platform", CurrentUserCredential.PlatformType },
                                { "DeviceType",CurrentUserCredential.DeviceType}});

                }, error =>
                {
                    IsLoading = false;
                    ReportError(error.Message);
                    // A new, empty Exception is recorded, so the details of the failure are
                    // carried only in the property dictionary.
                    Crashes.TrackError(new Exception(), new Dictionary<string, string> {
                        { "User Name", CurrentUserCredential.Username },
                        { "DeviceType",CurrentUserCredential.DeviceType },
                        { "ErrorMessage", error.Message },
                        { "Method name", "public async void Authenticate()" } });
                });
            }
            catch (System.Exception authurizationException)
            {
                // This catch covers exceptions thrown by AuthenticateAsync itself. The user sees a
                // fixed service-failure message instead of the exception text; as a non-Droid
                // message, ReportError shows it unchanged.
                Crashes.TrackError(authurizationException, new Dictionary<string, string> {
                    { "DeviceType",CurrentUserCredential.DeviceType },
                    { "User Name", CurrentUserCredential.Username },
                    { "Source file", authurizationException.StackTrace },
                    { "Method name", "public async void Authenticate()" } });
                IsLoading = false;
                ReportError("Service Error: The connection to service failed");
            }
        }
    }
}
