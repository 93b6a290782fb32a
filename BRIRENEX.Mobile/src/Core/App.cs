/*
 * Sets up the MvvmCross application. Every creatable type whose name ends in Service is registered
 * as a lazy singleton behind its interfaces, and one error object is registered under both
 * IErrorReporter and IErrorSource, so reports and listeners meet on the same event. On start, the
 * stored user credential is loaded and its language is compared with the device's current
 * language. Usage events go to App Center Analytics, and the updated credential is saved back. The
 * first screen is then chosen from the saved token and device type.
 */
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Interfaces;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Core
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            RegisterAsLazySingleton(CreatableTypes().EndingWith("Service").AsInterfaces());
            RegisterCustomAppStart<CustomAppStart>();
            // Register Error Handler
            ErrorApplicationObject appObject = new ErrorApplicationObject();
            Mvx.IoCProvider.RegisterSingleton<IErrorReporter>(appObject);
            Mvx.IoCProvider.RegisterSingleton<IErrorSource>(appObject);
        }

        public class CustomAppStart : IMvxAppStart
        {
            private readonly IMvxNavigationService _navigationService;

            public CustomAppStart(IMvxNavigationService navigationService)
            {
                // The navigation service comes from the IoC container; a null one fails at
                // construction rather than at the first navigation.
                _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            }

            /// <summary>
            /// IsStarted has no setter and is not assigned here, so it reads false.
            /// </summary>
            public bool IsStarted { get; }

            public void Start(object hint = null)
            {
                var credentialSaver = new CredentialSaver();
                UserCredential currentUser = new UserCredential();
                // The out parameter makes the loader replace the instance created just above; the
                // access-request flag is then cleared on every start.
                credentialSaver.RequestAsyncLoad(out currentUser);
                currentUser.IsVDBAccessRequestComplete = false;

                var currentLanguageProvider = Mvx.IoCProvider.Resolve<ILanguageDetail>();
                var currentDeviceProvider = Mvx.IoCProvider.Resolve<IDeviceDetails>();
                // A saved platform wins; only when it is null or empty is the device provider's
                // Platform converted to text.
                var platform =  string.IsNullOrEmpty(currentUser.PlatformType) ? Convert.ToString(currentDeviceProvider.Platform) :  currentUser.PlatformType;
                // Language usage is tracked only for a user with a saved name, pairing name and
                // language in one value such as "name - language".
                if (!string.IsNullOrEmpty(currentUser.Username))
                {
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("User Language", new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "User ", currentUser.Username + " - " + currentLanguageProvider.GetLanguage() },
                        { "Platform", platform },
                        { "Language", currentLanguageProvider.GetLanguage() },
                        { "Device",  string.IsNullOrEmpty(currentUser.DeviceType) ? Convert.ToString(currentDeviceProvider.DeviceType) : currentUser.DeviceType }
                    });
                }

                // An empty code adopts the device language without an event. A different code
                // sends "platform - old - new" and then adopts the device language. An equal code
                // changes nothing.
                if (string.IsNullOrEmpty(currentUser.LanguageCode))
                {
                    currentUser.LanguageCode = currentLanguageProvider.GetLanguage();
                }
                else if (!currentUser.LanguageCode.Equals(currentLanguageProvider.GetLanguage()))
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append(platform + " - " + currentUser.LanguageCode + " - " + currentLanguageProvider.GetLanguage());
                    Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Localization Language Change", new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "Platform", platform },
                        { "Language", sb.ToString() },
                        { "Device", string.IsNullOrEmpty(currentUser.DeviceType) ? Convert.ToString(currentDeviceProvider.DeviceType) : currentUser.DeviceType }
                    });
                    currentUser.LanguageCode = currentLanguageProvider.GetLanguage();
                }

                // The save is requested before any navigation, whether or not the user holds a
                // token.
                credentialSaver.RequestAsyncSave(currentUser);

                // A saved token keeps the user signed in; the device type text is compared with
                // the name of DeviceType.Phone to pick the phone or the other layout.
                if (currentUser != null && !string.IsNullOrEmpty(currentUser.Token))
                {
                    if (!string.IsNullOrEmpty(currentUser.DeviceType))
                    {
                        if (currentUser.DeviceType == DeviceType.Phone.ToString())
                        {
                             _navigationService.Navigate<MainViewModel, UserCredential>(currentUser);
               
                        }
                        else
                        {
                            _navigationService.Navigate<TaskTypeListViewModel, UserCredential>(currentUser);
                            
                        }
                    }
                    else
                    {
                        // A token without a device type is handled like a signed-out user and goes
                        // to login.
                        _navigationService.Navigate<LoginViewModel,object>(new { });
                    }
                }
                else
                {
                    _navigationService.Navigate<LoginViewModel,object>(new { });

                }
            }

            /// <summary>
            /// Runs the synchronous start and reports completion at once; the navigation calls
            /// inside Start are not awaited.
            /// </summary>
            public Task StartAsync(object hint = null)
            {
                Start(hint);

                return Task.CompletedTask;
            }

            /// <summary>
            /// Nothing to reset: the start keeps no state besides the navigation service.
            /// </summary>
            public void ResetStart()
            {
            }
        }
    }
}
