/*
 * Backs an account screen that holds the signed-in credential, shows procurement figures and
 * checks whether the user may use the availability calendar. For figures, CheckForEprocDataAsync
 * reads the cached copy for the subscriber id and uses it while it is under a day old. Otherwise
 * FetchEprocData asks the service, formats the result and caches it. The calendar check reads a
 * saved answer, or asks the service once and stores the answer in the saved credential. Both
 * service paths can hand a "Reauthenticate" error to ReAuthenticateUser, which signs in with the
 * stored password, updates the token and reruns the failed call. CurrentUserCredential must be
 * set, by the constructor or Initialize, before any command runs, because every path reads it
 * without a null check.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.AppCenter.Analytics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.Services;
using MvvmCross;
using MvvmCross.Base;
using BRIRENEX.Mobile.Models;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Core.Models;
using System.Collections.Specialized;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    /// <summary>
    /// Shows account details, cached procurement figures and calendar access, and signs in again
    /// with the saved credentials when a service asks for it.
    /// </summary>
    public class AccountViewModel : BaseViewModel<UserCredential>
    {
        #region Properties

        /// <summary>
        /// Both savers are created by the view model itself rather than injected. The credential
        /// saver holds the saved user record with its encrypted password, and the eproc saver
        /// caches figures under a subscriber id.
        /// </summary>
        private readonly CredentialSaver _credentialSaver = new CredentialSaver();
        private readonly EprocDataSaver _eprocDataSaver = new EprocDataSaver();
        public IEprocService EprocService { get; set; }
        public IAuthenticateService AuthenticateService { get; set; }
        public IVDBCalendarService VDBCalendarService { get; set; }
        public IMvxNavigationService NavigationService { get; set; }
        /// <summary>
        /// Holds the re-encrypted password from the last successful sign-in in ReAuthenticateUser;
        /// it is set only in that method's success handler.
        /// </summary>
        string _encryptedPassword;

        private SettingsViewModel _settingsView;

        public SettingsViewModel SettingsView
        {
            get { return _settingsView; }
            set
            {
                _settingsView = value;
                RaisePropertyChanged(() => SettingsView);
            }
        }

        private Eproc eprocData;
        public Eproc EprocData
        {
            get { return eprocData; }
            set
            {
                eprocData = value;
                RaisePropertyChanged(() => EprocData);
            }
        }

        private AvailabilityViewModel _availabilityView;

        public AvailabilityViewModel AvailabilityView
        {
            get { return _availabilityView; }
            set
            {
                _availabilityView = value;
                RaisePropertyChanged(() => AvailabilityView);
            }
        }

        private bool _isAvailabilityShow;

        public bool IsAvailabilityShow
        {
            get { return _isAvailabilityShow; }
            set
            {
                _isAvailabilityShow = value;
                RaisePropertyChanged(() => IsAvailabilityShow);
            }
        }

        private bool _isVDBAccess;

        public bool IsVDBAccess
        {
            get { return _isVDBAccess; }
            set
            {
                _isVDBAccess = value;
                RaisePropertyChanged(() => IsVDBAccess);
            }
        }
        /// <summary>
        /// Age of the cached figures: the current UTC time minus the cache's refresh date converted
        /// to UTC. Only CheckForEprocDataAsync sets and reads it.
        /// </summary>
        TimeSpan differnecUTCTime;

        private bool _isEprocLoading;
        public bool IsEprocLoading
        {
            get { return _isEprocLoading; }
            set
            {
                _isEprocLoading = value;
                RaisePropertyChanged(() => IsEprocLoading);
            }
        }

        private bool _isEprocAccess;
        public bool IsEprocAccess
        {
            get { return _isEprocAccess; }
            set
            {
                _isEprocAccess = value;
                RaisePropertyChanged(() => IsEprocAccess);
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The services come from the container. The navigation service is also passed to the base
        /// constructor and stored again here for the commands.
        /// </summary>
        public AccountViewModel(IAuthenticateService authenticateService, IVDBCalendarService vDBCalendarService, IEprocService eprocService, IMvxNavigationService navigationService)
            : base(navigationService)
        {
            AuthenticateService = authenticateService;
            VDBCalendarService = vDBCalendarService;
            EprocService = eprocService;
            NavigationService = navigationService;
            // Uses the shared credential only when it holds a token; otherwise the credential
            // stays unset until Initialize.
            if (!string.IsNullOrEmpty(UserCredentialHelper.CurrentUserCredential.Token))
            {
                CurrentUserCredential = UserCredentialHelper.CurrentUserCredential;
            }
        }

        /// <summary>
        /// Replaces EprocData with a new empty object and hooks each of its five lists. Any change
        /// to a list then raises a property change named after that list.
        /// </summary>
        private void ListEvents()
        {
            EprocData = new Eproc();
            EprocData.UnpaidList.CollectionChanged += UnpaidList_CollectionChanged;
            EprocData.LastMonthList.CollectionChanged += LastMonthList_CollectionChanged;
            EprocData.LastYearList.CollectionChanged += LastYearList_CollectionChanged;
            EprocData.MonthToDateList.CollectionChanged += MonthToDateList_CollectionChanged;
            EprocData.YearToDateList.CollectionChanged += YearToDateList_CollectionChanged;
        }

        /// <summary>
        /// Raises a change for the name "YearToDateList". No property of that name is declared in
        /// this class, so only bindings listening for that exact name react. The four handlers
        /// below follow the same pattern for their own list names.
        /// </summary>
        private void YearToDateList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("YearToDateList");
        }

        private void MonthToDateList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("MonthToDateList");
        }

        private void LastYearList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("LastYearList");
        }

        private void LastMonthList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("LastMonthList");
        }

        private void UnpaidList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("UnpaidList");
        }

        /// <summary>
        /// Adopts the credential passed in only when it has a token, and builds the settings and
        /// availability child views only on the ws platform.
        /// </summary>
        public override async Task Initialize()
        {
            // With no parameter, Initialize does nothing, so the child view models are not built
            // even when the constructor already set a credential.
            if (_parameter != null)
            {
                var userInfo = _parameter;
                if (!string.IsNullOrEmpty(userInfo.Token))
                {
                    CurrentUserCredential = userInfo;
                }
                // If neither the constructor nor this method set a credential, this line throws.
                if (CurrentUserCredential.PlatformType == Platform.ws.ToString())
                {
                    // The child view models are constructed directly with the same service
                    // instances, not through navigation.
                    SettingsView = new SettingsViewModel(AuthenticateService, NavigationService);
                    AvailabilityView = new AvailabilityViewModel(AuthenticateService, VDBCalendarService, NavigationService);
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// The credential is serialized once, when the command is read, so later changes to it do
        /// not reach the navigation.
        /// </summary>
        public ICommand ShowSettingCommand
        {
            get
            {
                // The converter is resolved at every read of the property, so each read yields a
                // new command carrying its own snapshot of the credential.
                var serializer = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                var userCredential = serializer.SerializeObject(CurrentUserCredential);

                // The EventArgs argument is ignored. Navigation passes the JSON text rather than
                // the credential object itself.
                return new MvxCommand<EventArgs>((item) =>
                {
                    NavigationService.Navigate<SettingsViewModel, SettingsViewModel.NavigationSettings>(new SettingsViewModel.NavigationSettings { CurrentUser = userCredential });
                });
            }
        }

        public ICommand ShowAvailabilityCommand
        {
            get
            {
                // Follows the same snapshot rule as ShowSettingCommand: the credential is
                // serialized when the property is read, not when the command runs.
                var serializer = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                var userCredential = serializer.SerializeObject(CurrentUserCredential);
                return new MvxCommand<EventArgs>((item) =>
                {
                    NavigationService.Navigate<AvailabilityViewModel, AvailabilityViewModel.NavigationSettings>(new AvailabilityViewModel.NavigationSettings { CurrentUser = userCredential });
                });
            }
        }


        public ICommand CheckAvailabilityCommand
        {
            get
            {
                // The async lambda runs as an async void delegate, so Execute returns as soon as
                // the first awaited call yields, before the check has finished.
                return new MvxCommand<EventArgs>(async (item) =>
                {
                    await CheckUserVendorAvailabilityAccess();
                });
            }
        }

        public ICommand GetEprocDataCommand
        {
            get
            {
                // As with CheckAvailabilityCommand, Execute returns before the cache read or any
                // service call completes.
                return new MvxCommand<EventArgs>(async (item) =>
                {
                    await CheckForEprocDataAsync();
                });
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Checks the locally saved data, if it is older than a day make the api call
        /// </summary>
        private async Task CheckForEprocDataAsync()
        {
            // The flag is raised first so the view shows progress during the cache read and any
            // fetch that follows.
            IsEprocLoading = true;
            // Each call replaces the figures with a fresh object and subscribes to its lists
            // again.
            ListEvents();
            // This instance is overwritten through the out argument before it is ever read.
            Eproc saveEprocData = new Eproc();
            _eprocDataSaver.RequestAsyncLoad(out saveEprocData, CurrentUserCredential.SubscriberId);
            // With no cached data the loading flag stays set and nothing is fetched.
            if (saveEprocData != null)
            {
                // Example: a refresh date of 10:00 UTC yesterday with the current time at 11:00
                // UTC today gives 25 hours, which is above 24, so the service is called. At
                // exactly 24 hours the cached copy is still used.
                differnecUTCTime = AppHelper.CurrentUTCTime - saveEprocData.RefreshDate.ToUniversalTime();
                if (differnecUTCTime.TotalHours > 24)
                {
                    // After this await, EprocData holds whatever the fetch callbacks set. If the
                    // service returns null, the empty object built by ListEvents stays in place.
                    await FetchEprocData();
                }
                else if (saveEprocData.IsEprocDataAvailable)
                {
                    // Assigning the cached object replaces the one ListEvents hooked, so the
                    // collection handlers are not attached to the lists now shown.
                    EprocData = saveEprocData;
                    IsEprocLoading = false;
                    IsEprocAccess = true;
                }
                else
                {
                    // Fresh cached data that is marked unavailable shows no access without sending
                    // any request until the 24 hours have passed.
                    IsEprocLoading = false;
                    IsEprocAccess = false;
                }
            }
            // The event is tracked on every call, whether the figures came from the cache, from
            // the service or from neither.
            Analytics.TrackEvent("Eproc from Account", new Dictionary<string, string> {
                { "User Name", CurrentUserCredential.Username },
                { "Platform", CurrentUserCredential.PlatformType },
                { "DeviceType", CurrentUserCredential.DeviceType }
            });
        }

        /// <summary>
        /// Fetches the data from eProc
        /// </summary>
        private async Task FetchEprocData()
        {
            // The guard leaves the flag set when this method is called from
            // CheckForEprocDataAsync, and raises it again when ReAuthenticateUser reruns the
            // fetch.
            if (!IsEprocLoading)
            {
                IsEprocLoading = true;
            }
            // The service reports through a success callback and an error callback instead of a
            // return value, so every state change happens inside them.
            await EprocService.GetEprocDataAsync(CurrentUserCredential,
                                        result =>
                                        {
                                            IsEprocLoading = false;
                                            if (result != null)
                                            {
                                                // EprocDataFetched is not declared in this class. It
                                                // keeps the raw result, while the formatted copy is
                                                // both shown and cached under the subscriber id.
                                                EprocDataFetched = result;
                                                EprocData = AppHelper.FormatEprocDataForUI(EprocDataFetched, CurrentUserCredential);
                                                _eprocDataSaver.RequestAsyncSave(EprocData, CurrentUserCredential.SubscriberId);
                                            }
                                            // Access is set to true even when the result is null.
                                            IsEprocAccess = true;
                                        },
                                        async error =>
                                        {
                                            // Every error first marks access as true; only the
                                            // denial message switches it back to false.
                                            IsEprocLoading = false;
                                            IsEprocAccess = true;
                                            // A denial is saved with the current time, so the
                                            // 24-hour rule postpones the next request.
                                            if (error.Message == ErrorMessage.EprocDeniedMessage)
                                            {
                                                IsEprocAccess = false;
                                                AppHelper.SaveCurrentTimeForDeniedUser(_eprocDataSaver, CurrentUserCredential);
                                            }
                                            // The sign-in is retried only when the user chose to
                                            // save the password.
                                            if (error.Message == "Reauthenticate" && CurrentUserCredential.IsSavePassword)
                                            {
                                                // Passing FetchEprocData itself means a successful
                                                // sign-in reruns the whole fetch with the new token.
                                                await ReAuthenticateUser(FetchEprocData);
                                                IsLoading = false;
                                            }
                                        });
        }

        /// <summary>
        /// Checks the user vendor availability access.
        /// </summary>
        private async Task CheckUserVendorAvailabilityAccess()
        {
            // The properties of the loaded credential are read directly, so the load is expected
            // to produce an object.
            UserCredential userCredentialSaved;
            _credentialSaver.RequestAsyncLoad(out userCredentialSaved);
            // A completed check is read from storage; otherwise the service is asked and its
            // answer is saved, so it is asked at most once per app start.
            if (userCredentialSaved.IsVDBAccessRequestComplete)
            {
                IsVDBAccess = userCredentialSaved.IsVDBAccess;
                Analytics.TrackEvent("Check VDB Calendar Access", new Dictionary<string, string> {
                { "UserName - IsAdmin", CurrentUserCredential.Username+"-"+IsVDBAccess.ToString() },
                { "Platform", CurrentUserCredential.PlatformType },
                { "DeviceType", CurrentUserCredential.DeviceType }
            });
            }
            else
            {
                // The loading flag is raised only for the service path; the stored-answer branch
                // never touches it.
                if (!IsLoading)
                {
                    IsLoading = true;
                }
                await VDBCalendarService.CheckVendorAvailabilityAccessAsync(CurrentUserCredential,
                                                            (result) =>
                                                            {
                                                                // The result and the completion flag are both
                                                                // written to the saved credential and stored, so
                                                                // later calls take the stored-answer branch.
                                                                IsVDBAccess = result;
                                                                IsLoading = false;
                                                                userCredentialSaved.IsVDBAccess = result;
                                                                userCredentialSaved.IsVDBAccessRequestComplete = true;
                                                                _credentialSaver.RequestAsyncSave(userCredentialSaved);
                                                                Analytics.TrackEvent("Check VDB Calendar Access", new Dictionary<string, string> {
                                                                    { "UserName - IsAdmin", CurrentUserCredential.Username+"-"+IsVDBAccess.ToString() },
                                                                    { "Platform", CurrentUserCredential.PlatformType },
                                                                    { "DeviceType", CurrentUserCredential.DeviceType }
                                                                });
                                                            },
                                                            error =>
                                                            {
                                                                // This follows the same rule as FetchEprocData:
                                                                // sign-in is retried only for a "Reauthenticate"
                                                                // error with a saved password. Every other error
                                                                // means no access and is tracked. The sign-in path
                                                                // tracks no event.
                                                                if (error.Message == "Reauthenticate" && CurrentUserCredential.IsSavePassword)
                                                                {
                                                                    // This call is not awaited, so the loading flag is
                                                                    // cleared before sign-in finishes.
                                                                    ReAuthenticateUser(CheckUserVendorAvailabilityAccess);
                                                                    IsLoading = false;
                                                                }
                                                                else
                                                                {
                                                                    IsVDBAccess = false;
                                                                    IsLoading = false;
                                                                    Analytics.TrackEvent("Check VDB Calendar Access", new Dictionary<string, string> {
                                                                     { "UserName - IsAdmin", CurrentUserCredential.Username+"-"+IsVDBAccess.ToString() },
                                                                     { "Platform", CurrentUserCredential.PlatformType },
                                                                     { "DeviceType", CurrentUserCredential.DeviceType }
                                                                    });
                                                                }
                                                            });
            }
        }
        #endregion

        #region Re-Auth User
        /// <summary>
        /// Signs in with the saved credential and runs the given call again on success. After
        /// Retry.Count failures in a row it reports the error and logs the user out.
        /// </summary>
        private async Task ReAuthenticateUser(Func<Task> FunctionToCallAsync)
        {
            // Each attempt, including every retry, loads the saved credential again and decrypts
            // it afresh.
            UserCredential userCredentialSaved;
            _credentialSaver.RequestAsyncLoad(out userCredentialSaved);
            // The stored password is encrypted; it is decrypted only in memory for the sign-in
            // request.
            if (userCredentialSaved.Password != null)
            {
                // DecryptPassword is not declared in this class; its result is used as the plain
                // password for the sign-in request.
                userCredentialSaved.Password = DecryptPassword(userCredentialSaved.Password);
            }
            await AuthenticateService.AuthenticateAsync(userCredentialSaved,
                                    (result) =>
                                    {
                                        // Success resets the shared retry count, so a later chain
                                        // of failures starts again from zero.
                                        RetryCount = 0;
                                        // The new token goes both to the in-memory credential used
                                        // by service calls and to the saved copy written below.
                                        CurrentUserCredential.Token = result.Token;
                                        userCredentialSaved.Token = result.Token;
                                        // The password is encrypted again before saving, so
                                        // storage never holds it in plain text.
                                        _encryptedPassword = EncryptPassword(userCredentialSaved.Password);
                                        userCredentialSaved.Password = _encryptedPassword;
                                        _credentialSaver.RequestAsyncSave(userCredentialSaved);
                                        // The retried call is not awaited, so its errors do not
                                        // reach this handler.
                                        FunctionToCallAsync.Invoke().ConfigureAwait(false);
                                    },
                                    async error =>
                                    {
                                        // Example: if Retry.Count converts to 3, the first two
                                        // failures retry by recursion. The third clears the count,
                                        // reports the error and logs the user out.
                                        RetryCount++;
                                        // The counter is shared with other callers and is cleared
                                        // both on success and when the limit is reached.
                                        if (RetryCount == Convert.ToInt32(Retry.Count))
                                        {
                                            RetryCount = 0;
                                            IsLoading = false;
                                            ReportError(string.Format("Service Error: '{0}'.", error.Message));
                                            LogoutCommand.Execute(null);
                                            IsDroidNavigation = true;
                                        }
                                        else
                                        {
                                            // The recursive call is awaited, so the error handler
                                            // finishes only after the later attempts have
                                            // finished.
                                            await ReAuthenticateUser(FunctionToCallAsync);
                                        }
                                    });
        }
        #endregion
    }
}
