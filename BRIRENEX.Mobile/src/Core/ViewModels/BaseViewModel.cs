/*
 * Provides the shared base for view models that take a navigation parameter. It keeps the
 * parameter given to Prepare in _parameter so subclasses can read it in Initialize, and it holds
 * the signed-in user's credential with change notifications. Its commands open login, account or
 * web pages. Errors go through ReportError, which sends certain HTTP status texts and session
 * expiry back to login with a cleared back stack before showing a message through IErrorReporter.
 * Navigation uses the injected IMvxNavigationService, while the browser task and error reporter
 * are resolved from the IoC container when they are needed. App-rate choices are written onto the
 * current credential and persisted through a CredentialSaver.
 */
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.ViewModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using BRIRENEX.Mobile.Core.Helpers;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.Resources;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.Models;
using BRIRENEX.Mobile.PresentationHints;
using BRIRENEX.Mobile.Services;
using System.Net;
using static BRIRENEX.Mobile.Constants;
using System.Globalization;
using Microsoft.AppCenter.Analytics;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    public abstract class BaseViewModel<TParameter> : MvxViewModel<TParameter> where TParameter : class, new()
    {
        #region "Declaration"

        private IAuthenticateService AuthenticateService { get; set; }
        private IMvxNavigationService NavigationService { get; set; }

        private UserCredential _currentUserCredential;
        private MvxCommand<EventArgs> _loginCommand;
        private MvxCommand<EventArgs> _accountCommand;
        /// <summary>
        /// Each view model instance creates its own saver; here it is used only by
        /// SetAppRateStatus, and subclasses such as LoginViewModel declare their own separate saver
        /// field.
        /// </summary>
        private readonly CredentialSaver _credentialSaver = new CredentialSaver();
        readonly IMvxWebBrowserTask _webBrowser;
        private bool isLoading;
        private bool _IsDroidNavigation;
        public int RetryCount;

        /// <summary>
        /// Retry 5 attempt count
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Retry", Justification = "Prob")]
        public enum Retry
        {
            /// <summary>
            /// Retry 5 attempt.
            /// </summary>
            Count = 5
        }
        #endregion

        #region "Constructor"

        /// <summary>
        /// Gets or Sets the Navigation Service
        /// </summary>
        public BaseViewModel(IMvxNavigationService navigationService)
        {
            // A null service is rejected at once, because GoBack, AccountCommand and
            // ShowViewModelAndClearBackStack all call it without checks; the exception names the
            // parameter "navigationService".
            this.NavigationService = navigationService ?? throw new ArgumentNullException("navigationService");

        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether this instance is droid Navigation control.
        /// </summary>
        /// <value><c>true</c> if this instance is droid navigation control; otherwise, <c>false</c>.</value>
        public bool IsDroidNavigation
        {
            get { return _IsDroidNavigation; }
            set
            {
                // The setter stores and raises a change notice on every set, even when the value
                // is unchanged; ReportError and LoginViewModel set it to true after navigating.
                _IsDroidNavigation = value;
                RaisePropertyChanged(() => IsDroidNavigation);
            }
        }

        private static bool _isEprocDataAvailable;
        
        /// <summary>
        /// Static members of a generic class exist once per type argument, so
        /// BaseViewModel&lt;object&gt; subclasses and BaseViewModel&lt;UserCredential&gt;
        /// subclasses such as MainViewModel each see a separate copy of this property.
        /// </summary>
        internal static EprocDataResult EprocDataFetched { get; set; }

        public static class TranslationManager
        {
            /// <summary>
            /// Looks up the key in the app's resource strings for the given culture;
            /// ResourceManager falls back through parent cultures to the neutral resources and
            /// returns null when no resource has the key. FeedbackViewModel reaches it as
            /// BaseViewModel&lt;object&gt;.TranslationManager.
            /// </summary>
            public static string Translate(string key, System.Globalization.CultureInfo cultureInfo)
            {
                return AppResources.ResourceManager.GetString(key, cultureInfo);
            }
        }

        /// <summary>
        /// IsLoading
        /// </summary>
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        /// <summary>
        ///currentUserCredential
        /// </summary>
        public UserCredential CurrentUserCredential
        {
            get { return _currentUserCredential; }
            set
            {
                _currentUserCredential = value;
                RaisePropertyChanged(() => CurrentUserCredential);
            }
        }

        #region "Commands"

        /// <summary>
        /// LoginCommand
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings get the same
                // instance each time; the EventArgs argument is ignored.
                _loginCommand = _loginCommand ??
                                new MvxCommand<EventArgs>(item =>
                                {
                                    // LoginViewModel takes an object parameter, so a fresh
                                    // placeholder object is passed; the back stack is cleared so
                                    // the previous screens are no longer in history.
                                    this.ShowViewModelAndClearBackStack<LoginViewModel, object>(new object());
                                });
                return _loginCommand;
            }
        }

        /// <summary>
        /// LogoutCommand
        /// </summary>
        public ICommand LogoutCommand
        {
            get
            {
                // Uses the same cached _loginCommand field as LoginCommand, so whichever getter
                // runs first creates the one instance that both properties return.
                _loginCommand = _loginCommand ??
                                new MvxCommand<EventArgs>(item =>
                                {
                                    this.ShowViewModelAndClearBackStack<LoginViewModel, object>(new object());
                                });
                return _loginCommand;
            }
        }

        /// <summary>
        /// Account Command
        /// </summary>
        public ICommand AccountCommand
        {
            get
            {
                _accountCommand = _accountCommand ??
                                new MvxCommand<EventArgs>(item =>
                                {
                                    // Passes CurrentUserCredential as it is at execution time,
                                    // which is null if no credential has been set on this
                                    // instance.
                                    NavigationService.Navigate<AccountViewModel, UserCredential>(CurrentUserCredential);
                                });
                return _accountCommand;
            }
        }

        /// <summary>
        /// Translate Command
        /// </summary>

        public ICommand TranslateCommand
        {
            get
            {
                // A new command is built on every property read rather than being cached.
                return new MvxCommand(() =>

                {
                    Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage("https://translate-staging.vendor.example/?ReturnUrl=%252fMyTask%252fIndex%253fcolid%253d00d7d441-48a9-49b0-948c-643d5a44ef24");
                });
            }
        }

        public ICommand InstructionCommand
        {
            get
            {
                // The string argument is passed to Instruction, which opens a page only for its
                // recognised platform names.
                return new MvxCommand<string>((PlatformType) =>
                {
                    Instruction(PlatformType);
                });
            }
        }
        public ICommand AppRateCommand
        {
            get
            {
                // Forwards the chosen rating option to SetAppRateStatus, which ignores it when no
                // credential is loaded.
                return new MvxCommand<AppRateStausEnum>(enumAppRateStausEnum =>
                  {
                      SetAppRateStatus(enumAppRateStausEnum);
                  });
            }
        }
                                
        #endregion

       
        /// <summary>
        /// Uses the same literal key and the same third argument as DecryptPassword, so a value
        /// produced here can be decrypted there; LoginViewModel stores its result as the saved
        /// password, so changing either method alone would stop stored passwords from decrypting.
        /// </summary>
        public string EncryptPassword(string password)
        {
            string key = "ENCRYPTION_KEY_PLACEHOLDER";
            CryptoHelper cryptoHelper = new CryptoHelper();
            return cryptoHelper.AESEncryption(password, key, true);
        }
        /// <summary>
        /// Decrepts the password.
        /// </summary>
        /// <param name="password">Password that need to be decrypt.</param>
        /// <returns>Decrypts password.</returns>
        public string DecryptPassword(string password)
        {
            string key = "ENCRYPTION_KEY_PLACEHOLDER";
            CryptoHelper cryptoHelper = new CryptoHelper();
            return cryptoHelper.AESDecryption(password, key, true);
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Droid", "iOS", "wp81", "ws" and "ipad" each
        /// open their own manual page. Any other value, including null, which a C# string switch
        /// sends to default, opens nothing.
        /// </summary>
        private void Instruction(string platFormType)
        {
            switch (platFormType)
            {
                case "Droid":
                    Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage("https://mobileapps.vendor.example/AndroidInstructionManual.html");
                    break;
                case "iOS":
                    Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage("https://mobileapps.vendor.example/IOSInstructionManual.html");
                    break;
                case "wp81":
                    Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage("https://mobileapps.vendor.example/WindowsPhoneInstructionManual.html");
                    break;
                case "ws":
                    Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage("https://mobileapps.vendor.example/windowsstoreinstructionmanual.html");
                    break;
                case "ipad":
                    Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage("https://mobileapps.vendor.example/iPadInstructionManual.html");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Navigate to Previous screen.
        /// </summary>
        public void GoBack()
        {
            // Asks the navigation service to close this view model, which returns to whatever
            // screen is below it in the navigation history.
            NavigationService.Close(this);
        }

        public async void SetAppRateStatus(AppRateStausEnum enumAppRateStausEnum)
        {
            // With no credential loaded the choice is dropped and nothing is saved.
            if (CurrentUserCredential != null)
            {
                switch (enumAppRateStausEnum)
                {
                    case AppRateStausEnum.RateNow:
                        CurrentUserCredential.AppRateStatus = AppRateStausEnum.RateNow;
                        break;
                    case AppRateStausEnum.RemindMeLater:
                        // DateTime.Today is today's date at midnight local time, so the reminder
                        // date is midnight seven days later.
                        DateTime today = DateTime.Today;
                        CurrentUserCredential.AppRateRemindDate = today.AddDays(7);
                        CurrentUserCredential.AppRateStatus = AppRateStausEnum.RemindMeLater;
                        break;
                    case AppRateStausEnum.Never:
                        CurrentUserCredential.AppRateStatus = AppRateStausEnum.Never;
                        break;
                    // For a value outside the three handled cases the status is left unchanged,
                    // but the credential is still saved below.
                    default:
                        break;
                }
                // The saver is called without waiting for any result, so this method returns as
                // soon as the save has been requested.
                _credentialSaver.RequestAsyncSave(CurrentUserCredential);
            }
        }

        /// <summary>
        /// error must not be null, because the first check calls Contains on it.
        /// </summary>
        public void ReportError(string error)
        {
            // Formatting an HttpStatusCode with {0} gives its member name, so the texts matched
            // are for example "Unauthorized(401-404)", "NotFound(401-404)",
            // "InternalServerError(401-404)" and "RequestTimeout(401-404)", plus the
            // session-expired message.
            if (error.Contains(String.Format("{0}(401-404)", HttpStatusCode.Unauthorized)) || error.Contains(String.Format("{0}(401-404)", HttpStatusCode.NotFound)) || error.Contains(String.Format("{0}(401-404)", HttpStatusCode.InternalServerError)) || error.Contains(String.Format("{0}(401-404)", HttpStatusCode.RequestTimeout)) || error.Contains(ErrorMessage.SessionExpiredMessage))
            {
                // On wp81, a NotFound error is shown as a network problem and the user stays on
                // the current screen; every other matched case is sent back to login.
                if (CurrentUserCredential?.PlatformType == Platform.wp81.ToString() && error.Contains(String.Format("{0}(401-404)", HttpStatusCode.NotFound)))
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError("Network Error: Check your network connection");
                    return;
                }
                else
                {
                    // Login is opened with a cleared back stack before the message is reported.
                    // For Droid the flag is also raised, which notifies views bound to
                    // IsDroidNavigation.
                    this.ShowViewModelAndClearBackStack<LoginViewModel, object>(new object());
                    if (CurrentUserCredential?.PlatformType != null)
                    {
                        if (CurrentUserCredential.PlatformType == Platform.Droid.ToString()) IsDroidNavigation = true;
                    }
                }

                // Droid gets its own variant of the service-failure text; all other platforms,
                // including a null credential, get the plain text.
                if (CurrentUserCredential?.PlatformType == Platform.Droid.ToString())
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError("Service Error: The connection to service failed $");
                }
                else
                {
                    Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError("Service Error: The connection to service failed");
                }
                return;
            }
            // Name-resolution failures are swallowed without showing anything to the user.
            if(error.Contains("Error: NameResolutionFailure"))
            {
                return;
            }
            // Any other text is shown as given, for example "Validation: Username is required!"
            // from LoginViewModel.
            Mvx.IoCProvider.Resolve<IErrorReporter>().ReportError(error);
        }

        /// <summary>
        /// Navigate is not awaited, so the ClearNavBackStackHint is sent right after the navigation
        /// request starts. How the hint removes history is left to the platform presenter, and
        /// subclasses may override this method.
        /// </summary>
        protected virtual void ShowViewModelAndClearBackStack<TViewModel, TParamter>(TParamter param)
where TViewModel : IMvxViewModel<TParamter>
        {
            NavigationService.Navigate<TViewModel, TParamter>(param);
            NavigationService.ChangePresentation(new ClearNavBackStackHint());
        }

        public override void Prepare()
        {
        }

        public override void Prepare(TParameter parameter)
        {
            // MvvmCross calls Prepare before Initialize, which is why subclasses such as
            // FeedbackViewModel and MainViewModel can read _parameter in their Initialize
            // overrides.
            _parameter = parameter;
        }
        public TParameter _parameter;

    }

}
