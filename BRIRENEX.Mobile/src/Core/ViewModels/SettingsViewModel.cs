/*
 * Lets the user read and change their mobile push notification setting on the server, and opens
 * the feedback screen. Initialize turns the JSON credential from the navigation parameter into
 * CurrentUserCredential and, when it carries a token, fetches the server's push setting into
 * IsPushNotificationEnabled. A new choice is written to CurrentUserCredential, saved locally
 * through the CredentialSaver, then sent to the service. When a service call reports
 * "Reauthenticate" and the password is saved, ReAuthenticateUser logs in again with the stored
 * credential and reruns the same call, counting failed logins in RetryCount until the limit logs
 * the user out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using System.Windows.Input;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Services;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    public class SettingsViewModel : BaseViewModel<SettingsViewModel.NavigationSettings>
    {
        /// <summary>
        /// One saver instance handles both the local save of a new push choice and the load and
        /// save done during reauthentication.
        /// </summary>
        private readonly CredentialSaver _credentialSaver = new CredentialSaver();
        private bool _isPushNotificationEnabled;
        /// <summary>
        /// Holds the push choice read from the saved credential across the asynchronous login, so
        /// it can be written back onto the credential before that credential is saved again.
        /// </summary>
        private bool _userPushProfileDecision;
        /// <summary>
        /// Encrypted form of the password most recently written back into the saved credential
        /// after a successful login.
        /// </summary>
        private string _encryptedPassword;

        private IAuthenticateService AuthenticateService { get; set; }

        public IMvxNavigationService NavigationService { get; set; }

        public SettingsViewModel(IAuthenticateService AuthenticateService, IMvxNavigationService navigationService)
            : base(navigationService)
        {
            this.AuthenticateService = AuthenticateService;
            this.NavigationService = navigationService;

            // Only a credential whose platform type is "ws" is adopted here; otherwise
            // CurrentUserCredential is left for Initialize to fill from the navigation parameter.
            if (UserCredentialHelper.CurrentUserCredential.PlatformType == "ws")
            {
                CurrentUserCredential = UserCredentialHelper.CurrentUserCredential;
            }
        }
        public bool IsPushNotificationEnabled
        {
            get => _isPushNotificationEnabled;
            set
            {
                _isPushNotificationEnabled = value;
                // The change notification lets bound views follow the value when the server result
                // arrives in GetUserProfilePushNotification.
                RaisePropertyChanged(() => IsPushNotificationEnabled);
            }
        }

        public ICommand SetPushUserProfileCommand
        {
            get
            {
                // A new command is built on every read; its bool parameter is the choice the view
                // passes in.
                return new MvxCommand<bool>(UserProfileDecision =>
                {
                    SetPushUserProfile(UserProfileDecision);
                });
            }
        }

        private void SetPushUserProfile(bool UserProfileDecision)
        {
            // The choice goes onto the shared credential first, so the local save and the server
            // call both send the same value.
            CurrentUserCredential.MobilePushNotification = UserProfileDecision;
            _credentialSaver.RequestAsyncSave(CurrentUserCredential);
            // The returned task is not awaited, so this returns before the server replies; the
            // outcome shows only through IsLoading and ReportError.
            SetUserProfilePushNotification(CurrentUserCredential).ConfigureAwait(false);

        }

        public async Task SetUserProfilePushNotification(UserCredential userCredential)
        {
            try
            {
                IsLoading = true;

                  await AuthenticateService.SetUserMobilePushNotification(userCredential.Token, userCredential.MobilePushNotification
                                                            , registerResult =>
                    {
                        IsLoading = false;

                    }
                                                    , error =>
                    {
                        // With a saved password an expired session triggers a silent login, and
                        // IsLoading stays true because the rerun of this method clears it.
                        // ReAuthenticateUser passes it the refreshed credential.
                        if (error.Message == "Reauthenticate" && CurrentUserCredential.IsSavePassword)
                        {
                            ReAuthenticateUser(SetUserProfilePushNotification);
                            return;
                        }

                        IsLoading = false;

                        // Without a saved password the user gets the session-expired message
                        // instead of the raw "Reauthenticate" text.
                        if (error.Message == "Reauthenticate")
                        {
                            ReportError(ErrorMessage.SessionExpiredMessage);
                            return;
                        }

                        ReportError(error.Message);

                    });

                 // Recorded once the service call returns, pairing the username with the sent
                 // value, for example "Username - True".
                 Microsoft.AppCenter.Analytics.Analytics.TrackEvent("User Profile Push Notification", new Dictionary<string, string> { { "User Name - User Profile Push Notification Enabled", CurrentUserCredential.Username + " - " + userCredential.MobilePushNotification.ToString() }, { "User Name", CurrentUserCredential.Username }, { "Platform", CurrentUserCredential.PlatformType }, { "DeviceType", CurrentUserCredential.DeviceType } });
            }
            catch (Exception ex)
            {
                // Covers exceptions thrown by the call itself rather than passed to the error
                // callback; the stack trace is logged and the message shown.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Platform", userCredential.PlatformType}, {"Source file", ex.StackTrace }, {"Method name", "public async Task SetUserProfilePushNotification(UserCredential userCredential)" }});
                IsLoading = false;
                ReportError(ex.Message);
            }
        }

        private void GetPushUserProfile()
        {
            // As with the setter, the task is not awaited; the result arrives through the success
            // callback.
            GetUserProfilePushNotification(CurrentUserCredential).ConfigureAwait(false);
        }

        public async Task GetUserProfilePushNotification(UserCredential userCredential)
        {
            try
            {
                IsLoading = true;

                await AuthenticateService.GetUserMobilePushNotification(userCredential.Token
                                                            , result =>
                                                            {
                                                                // The server's value replaces whatever the toggle
                                                                // held, and the view follows through the property's
                                                                // change notification.
                                                                IsPushNotificationEnabled = result;
                                                                IsLoading = false;
                                                            }
                                                            , error =>
                                                            {
                                                                // Same reauthentication rule as in
                                                                // SetUserProfilePushNotification; here the retried
                                                                // call is this read.
                                                                if (error.Message == "Reauthenticate" && CurrentUserCredential.IsSavePassword)
                                                                {
                                                                    ReAuthenticateUser(GetUserProfilePushNotification);
                                                                    return;
                                                                }
                                                                IsLoading = false;

                                                                if (error.Message == "Reauthenticate")
                                                                {
                                                                    ReportError(ErrorMessage.SessionExpiredMessage);
                                                                    return;
                                                                }

                                                                ReportError(error.Message);

                                                            });
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Platform", userCredential.PlatformType }, { "Source file", ex.StackTrace }, { "Method name", "public async Task GetUserProfilePushNotification(UserCredential userCredential)" } });
                IsLoading = false;
                ReportError(ex.Message);
            }


        }

        public ICommand GetPushUserProfileCommand
        {
            get
            {
                // The event argument is ignored; every execution simply starts a new read.
                return new MvxCommand<EventArgs>(item =>
                {
                    GetPushUserProfile();
                });
            }
        }

        public override async Task Initialize()
        {

            // Without a navigation parameter nothing is loaded and no analytics event is sent.
            if (_parameter != null)
            {
                var user = _parameter;
                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                // The parameter carries the credential as a JSON string, which is turned back into
                // a UserCredential here.
                CurrentUserCredential = jsonConverter.DeserializeObject<BRIRENEX.Mobile.Core.Models.UserCredential>(user.CurrentUser);

                // With an empty token no server request is made, so the toggle keeps its default
                // of false.
                if (!string.IsNullOrEmpty(CurrentUserCredential.Token))
                {
                    GetPushUserProfile();
                }

                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Settings Viewed", new Dictionary<string, string> { { "User Name", CurrentUserCredential.Username }, { "Platform", CurrentUserCredential.PlatformType }, { "DeviceType", CurrentUserCredential.DeviceType } });

            }
        }

        /// <summary>
        /// Navigation parameter that carries the current user's credential as JSON.
        /// </summary>
        public class NavigationSettings
        {
            public string CurrentUser { get; set; }
        }

        public async Task ReAuthenticateUser(Func<UserCredential, Task> FunctionToCallAsync)
        {
            // The saved credential is loaded, its password decrypted for the login, and its token
            // cleared so the service issues a fresh one.
            _credentialSaver.RequestAsyncLoad(out UserCredential userCredentialSaved);
            userCredentialSaved.Password = DecryptPassword(userCredentialSaved.Password);
            userCredentialSaved.Token = string.Empty;
            _userPushProfileDecision = userCredentialSaved.MobilePushNotification;
            await AuthenticateService.AuthenticateAsync(userCredentialSaved
                , result =>
                {
                    //ok
                    RetryCount = 0;                    
                    // The new token goes onto both the shared credential and the saved copy, so
                    // later calls made with CurrentUserCredential use the new session.
                    CurrentUserCredential.Token = userCredentialSaved.Token = result.Token;
                    userCredentialSaved.MobilePushNotification = _userPushProfileDecision;

                    // The password is encrypted again before saving, so the local store keeps the
                    // encrypted form it was loaded with.
                    _encryptedPassword = EncryptPassword(userCredentialSaved.Password);
                    userCredentialSaved.Password = _encryptedPassword;
                    _credentialSaver.RequestAsyncSave(userCredentialSaved);

                    // Reruns the operation that failed with the refreshed credential; the task is
                    // not awaited.
                    FunctionToCallAsync(userCredentialSaved).ConfigureAwait(false);

                }
                , error =>
                {
                    //nok
                    RetryCount++;

                    // Each failed login adds one to RetryCount. If Retry.Count converts to 3, the
                    // first two failures fall through and call ReAuthenticateUser again; the third
                    // resets the counter, shows the error and logs out.
                    if (RetryCount == Convert.ToInt32(Retry.Count))
                    {
                        RetryCount = 0;

                        IsLoading = false;

                        ReportError($"Service Error: '{error.Message}'.");

                        LogoutCommand.Execute(null);

                        IsDroidNavigation = true;

                        return;
                    }


                    ReAuthenticateUser(FunctionToCallAsync);
                });
        }

        public ICommand FeedbackCommand
        {
            get
            {
                // The credential is loaded and serialized each time this property is read,
                // replacing CurrentUserCredential, so the feedback screen gets the credential as
                // it was when the command was obtained, not when it runs.
                var loader = new CredentialSaver();
                loader.RequestAsyncLoad(out UserCredential userCredential);
                CurrentUserCredential = userCredential;

                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                string currentUser = jsonConverter.SerializeObject(CurrentUserCredential);

                return new MvxCommand<EventArgs>(item =>
                {
                    NavigationService.Navigate<FeedbackViewModel, FeedbackViewModel.FeedbackSettings>(new FeedbackViewModel.FeedbackSettings { CurrentUser = currentUser});
                });
            }
        }

    }

}
