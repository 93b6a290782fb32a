/*
 * Shows a screen listing three task categories (new, accepted and rejected), each with a count.
 * Init adds the three entries with zero counts and then starts several loads without awaiting
 * them: a check on the age of the Eproc data, a rejected count read from local storage, the
 * assigned and accepted counts from the task service, a vendor availability check and push
 * notification registration. The assigned count loads first and its success callback starts the
 * accepted load, which rebuilds the three entries from TotalCount, its own result and
 * TotalRejectCount. Service errors that say "Reauthenticate" while the password is saved go
 * through ReAuthenticateUser, which signs in again with the stored credential and reruns the
 * operation that failed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.Services;
using MvvmCross.Plugin.Messenger;
using BRIRENEX.Mobile.Services;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Models;
using BRIRENEX.Mobile.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    public class TaskTypeListViewModel : BaseViewModel<UserCredential>
    {
        /// <summary>
        /// Count of new (assigned) tasks reported by the service. The accepted-list rebuild reads
        /// it for the "New Tasks" entry.
        /// </summary>
        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; RaisePropertyChanged(() => TotalCount); }
        }
        private int _totalAcceptCount;
        public int TotalAcceptCount
        {
            get { return _totalAcceptCount; }
            set
            {
                _totalAcceptCount = value;
                RaisePropertyChanged(() => TotalAcceptCount);
            }
        }
        /// <summary>
        /// Count of rejected tasks read from local storage. It fills the "Rejected Tasks" entry
        /// when the list is rebuilt.
        /// </summary>
        private int _totalRejectCount;
        public int TotalRejectCount
        {
            get { return _totalRejectCount; }
            set { _totalRejectCount = value; RaisePropertyChanged(() => TotalRejectCount); }
        }

        private ITasksService TaskService { get; set; }
        private IMvxMessenger Messenger { get; set; }
        private Pager _pagerBase;

        /// <summary>
        /// Built on first read and reused after that, so every assigned and accepted request passes
        /// this same instance.
        /// </summary>
        public Pager PagerBase
        {
            get
            {
                return _pagerBase ?? (_pagerBase = new Pager
                {
                    Top = Constants.PagerTop,
                    Skip = Constants.PagerSkip,
                    OrderBy = "ProjectName desc"
                });
            }
        }

        /// <summary>
        /// Built on first read in the same way, ordered by accepted date. Nothing in this class
        /// reads it.
        /// </summary>
        private Pager _pagerAcceptBase;

        public Pager PagerAcceptBase
        {
            get
            {
                return _pagerAcceptBase ?? (_pagerAcceptBase = new Pager
                {
                    Top = Constants.PagerTop,
                    Skip = Constants.PagerSkip,
                    OrderBy = "AcceptedDate desc"
                });
            }
        }

        public IAuthenticateService AuthenticateService { get; set; }

        public IVDBCalendarService VDBCalendarService { get; set; }

        public IEprocService EprocService { get; set; }

        public IAzureService AzureService { get; set; }

        public IMvxNavigationService NavigationService { get; set; }

        private readonly CredentialSaver _credentialSaver = new CredentialSaver();
        private readonly EprocDataSaver _eprocDataSaver = new EprocDataSaver();
        private readonly TaskRejectedSaver _taskRejectSaver = new TaskRejectedSaver();

        /// <summary>
        /// Guards ReAuthenticateUser. While one sign-in is in flight, further calls do nothing, so
        /// an operation that fails meanwhile is not rerun by that call. The flag is cleared in both
        /// the success and error callbacks.
        /// </summary>
        private bool IsReauthenticateCallDone;
        private string _encryptedPassword;
        private bool IsVDBAccess;
        /// <summary>
        /// Age of the saved Eproc data. Only LoadErpocData sets and reads it.
        /// </summary>
        private TimeSpan differnecUTCTime;

        public TaskTypeListViewModel(ITasksService taskService, IMvxMessenger messenger
            , IAuthenticateService authenticateService, IVDBCalendarService vDBCalendarService
            , IAzureService azureService, IMvxNavigationService navigationService) : base(navigationService)
        {
            AuthenticateService = authenticateService;
            TaskService = taskService;
            Messenger = messenger;
            VDBCalendarService = vDBCalendarService;
            AzureService = azureService;
            NavigationService = navigationService;
        }

        public void Init(UserCredential currentUserCredential)
        {
            // With a null or empty token nothing is set up and TaskTypeList stays null.
            if (!string.IsNullOrEmpty(currentUserCredential.Token))
            {
                CurrentUserCredential = currentUserCredential;
                UserCredentialHelper.CurrentUserCredential = CurrentUserCredential;
                TaskTypeList = new ObservableCollection<TaskType>();
                TaskTypeList.CollectionChanged += OnTaskTypeCollectionChanged;
                TaskTypeList.Clear();
                // The zero-count entries let the screen show all three categories before any count
                // arrives.
                TaskTypeList.Add(new TaskType() { TaskTypeId = TaskTypeEnum.NewList, TaskTypeName = "New Tasks", TaskCount = 0 });
                TaskTypeList.Add(new TaskType() { TaskTypeId = TaskTypeEnum.AcceptedList, TaskTypeName = "Accepted Tasks", TaskCount = 0 });
                TaskTypeList.Add(new TaskType() { TaskTypeId = TaskTypeEnum.RejectedList, TaskTypeName = "Rejected Tasks", TaskCount = 0 });
                // None of these calls is awaited, so Init returns while they are still running.
                // LoadTaskRejectedList is synchronous and comes before LoadTaskAssignedListAsync,
                // so TotalRejectCount is set before the accepted callback reads it.
                LoadErpocData().ConfigureAwait(false);
                LoadTaskRejectedList();
                LoadTaskAssignedListAsync().ConfigureAwait(false);
                CheckUserVendorAvailabilityAccess().ConfigureAwait(false);
                RegisterPushNotificationAsync(currentUserCredential).ConfigureAwait(false);
            }
        }

        public ObservableCollection<TaskType> TaskTypeList { get; private set; }
        /// <summary>
        /// Every Clear or Add raises a change for the whole property. A rebuild of three entries
        /// therefore raises four notifications.
        /// </summary>
        private void OnTaskTypeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("TaskTypeList");
        }

        #region Load Assigned tasks
        private async Task LoadTaskAssignedListAsync()
        {
            // IsLoading stays true across both service calls. It is cleared only when the accepted
            // load succeeds or when an error path ends the chain.
            if (!IsLoading)
            {
                IsLoading = true;
            }

            await TaskService.GetTaskListAsync(CurrentUserCredential.Token, PagerBase,
            (TaskListResult result) =>
            {
                // int.Parse throws if Count is not a whole number. The accepted load starts only
                // after this succeeds, so TotalCount is already set when the rebuild reads it.
                TotalCount = int.Parse(result.Count);
                LoadTaskAcceptedListAsync().ConfigureAwait(false);
            },
            async (error) =>
            {
                // Only a "Reauthenticate" error with a saved password leads to a new sign-in, and
                // this method is passed along to be rerun. Without a saved password that same
                // error is shown as the session-expired message, and any other error shows its own
                // text.
                if (error.Message == "Reauthenticate" && CurrentUserCredential.IsSavePassword)
                {
                    await ReAuthenticateUser(LoadTaskAssignedListAsync);
                }
                else
                {
                    IsLoading = false;
                    if (error.Message == "Reauthenticate")
                    {
                        ReportError(ErrorMessage.SessionExpiredMessage);
                    }
                    else ReportError(error.Message);
                }
            });
        }

        private async Task LoadTaskAcceptedListAsync()
        {
            // Uses the same pager as the assigned load.
            await TaskService.GetAcceptTaskListAsync(CurrentUserCredential.Token, PagerBase,
            (TaskListResult result) =>
            {
                // The entries are replaced rather than changed in place, so the collection raises
                // change events and bound views show the new counts. For example, assigned 12,
                // accepted 5 and rejected 2 give entries of 12, 5 and 2.
                TaskTypeList.Clear();
                TaskTypeList.Add(new TaskType() { TaskTypeId = TaskTypeEnum.NewList, TaskTypeName = "New Tasks", TaskCount = TotalCount });
                TaskTypeList.Add(new TaskType() { TaskTypeId = TaskTypeEnum.AcceptedList, TaskTypeName = "Accepted Tasks", TaskCount = int.Parse(result.Count) });
                TaskTypeList.Add(new TaskType() { TaskTypeId = TaskTypeEnum.RejectedList, TaskTypeName = "Rejected Tasks", TaskCount = TotalRejectCount });
                TotalAcceptCount = int.Parse(result.Count);

                IsLoading = false;
            },
            async (error) =>
            {
                // Same handling as the assigned load, but this method is the one rerun after
                // signing in again.
                if (error.Message == "Reauthenticate" && CurrentUserCredential.IsSavePassword)
                {
                    await ReAuthenticateUser(LoadTaskAcceptedListAsync);
                }
                else
                {
                    IsLoading = false;
                    if (error.Message == "Reauthenticate")
                    {
                        ReportError(ErrorMessage.SessionExpiredMessage);
                    }
                    else ReportError(error.Message);
                }
            });
        }

        #endregion

        #region Load Rejected Tasks

        private void LoadTaskRejectedList()
        {
            var listOfTask = new List<Models.Task>();
            // The saver writes the list through the out parameter, so the empty list created above
            // is replaced. The count comes from the list saved for this subscriber.
            _taskRejectSaver.RequestAsyncLoad(out listOfTask, CurrentUserCredential.SubscriberId);
            TotalRejectCount = listOfTask.Count;
        }

        #endregion

        #region Refresh List 

        /// <summary>
        /// The rejected count is refreshed first so the rebuild that follows the assigned load sees
        /// the current value.
        /// </summary>
        private async Task RefreshList()
        {
            LoadTaskRejectedList();
            await LoadTaskAssignedListAsync();
        }

        #endregion
        #region Check Vendor Availability Access
        private async Task CheckUserVendorAvailabilityAccess()
        {
            // On success, the saved credential is loaded, given the access result, marked as
            // checked, and saved again, so the result outlives this view model.
            await VDBCalendarService.CheckVendorAvailabilityAccessAsync(CurrentUserCredential, result =>
            {
                UserCredential credentialSaved;
                _credentialSaver.RequestAsyncLoad(out credentialSaved);
                IsVDBAccess = result;
                credentialSaved.IsVDBAccess = result;
                credentialSaved.IsVDBAccessRequestComplete = true;
                _credentialSaver.RequestAsyncSave(credentialSaved);
            }, (error) =>
            {
                // Only the reauthenticate case is handled here. Any other error changes no state
                // and reports nothing.
                if (error.Message == "Reauthenticate" && CurrentUserCredential.IsSavePassword)
                {
                    ReAuthenticateUser(CheckUserVendorAvailabilityAccess);
                    IsLoading = false;
                }
            });
        }
        #endregion
        #region Load Eporc Data from DataSaver

        private async Task LoadErpocData()
        {
            Eproc eprocData = new Eproc();
            _eprocDataSaver.RequestAsyncLoad(out eprocData, CurrentUserCredential.SubscriberId);
            // Without saved data no fetch happens. With data, the age is measured in UTC:
            // refreshed 25 hours ago gives 25 > 24 and a fetch, while exactly 24 hours gives no
            // fetch.
            if (eprocData != null)
            {
                differnecUTCTime = AppHelper.CurrentUTCTime - eprocData.RefreshDate.ToUniversalTime();
                if (differnecUTCTime.TotalHours > 24)
                {
                    await FetchEprocData();
                }
            }
        }

        #endregion
        #region Fetch Eprof Data
        private async Task FetchEprocData()
        {
            await EprocService.GetEprocDataAsync(CurrentUserCredential,
                (result) =>
                {
                    // A null result leaves the saved data as it was. What gets stored is the copy
                    // formatted by AppHelper.FormatEprocDataForUI, not the raw result.
                    if (result != null)
                    {
                        EprocDataFetched = result;
                        _eprocDataSaver.RequestAsyncSave(AppHelper.FormatEprocDataForUI(EprocDataFetched, CurrentUserCredential), CurrentUserCredential.SubscriberId);
                    }

                },
                async (error) =>
                {
                    EprocDataFetched = null;
                    // These two checks are separate. A denied message records the current time
                    // through AppHelper, and a "Reauthenticate" message with a saved password also
                    // reruns this fetch after signing in.
                    if (error.Message == ErrorMessage.EprocDeniedMessage)
                    {
                        AppHelper.SaveCurrentTimeForDeniedUser(_eprocDataSaver, CurrentUserCredential);
                    }
                    if (error.Message == "Reauthenticate" && CurrentUserCredential.IsSavePassword)
                    {
                        await ReAuthenticateUser(FetchEprocData);
                        IsLoading = false;
                    }
                });
        }
        #endregion
        #region Push Notification Registration
        public async Task RegisterPushNotificationAsync(UserCredential userCredential)
        {
            try
            {
                // The success callback does nothing. Errors the service reports go to ReportError,
                // and exceptions thrown by the call go to the catch below.
                await AzureService.RegisterWithNotificationHubsAsync(
                   userCredential.Username,
                   userCredential.PushIdentifier,
                   userCredential.SubscriberId,
                   userCredential.PlatformType,
                   (registerResult) =>
                   {
                       return;
                   },
                   (errorRegister) =>
                   {
                       ReportError(errorRegister.Message);
                   });
            }
            catch (Exception e)
            {
                // The properties sent to App Center are taken from CurrentUserCredential, not from
                // the parameter, together with the stack trace and a fixed method label.
                Crashes.TrackError(e, new Dictionary<string, string>
                    {
               {"DeviceType",CurrentUserCredential.DeviceType },
               {"User Name",CurrentUserCredential.Username },
               {"Source file",e.StackTrace},
               {"Method name", "public async Task RegisterPushNotificationAsync(UserCredential userCredential)" }
                    });
                ReportError(e.Message);
            }

        }
        #endregion
        #region Reauthenticate process

        public async Task ReAuthenticateUser(Func<Task> FunctionToCallAsync)
        {
            if (!IsReauthenticateCallDone)
            {
                UserCredential userCredentialSaved;
                IsReauthenticateCallDone = true;
                // The stored password is kept encrypted. It is decrypted just for the sign-in call
                // and encrypted again before the updated credential is saved.
                _credentialSaver.RequestAsyncLoad(out userCredentialSaved);

                userCredentialSaved.Password = DecryptPassword(userCredentialSaved.Password);
                await AuthenticateService.AuthenticateAsync(userCredentialSaved, result =>
                {
                    RetryCount = 0;
                    // The new token goes into both the live credential and the stored one, so
                    // later calls and later launches use it.
                    CurrentUserCredential.Token = userCredentialSaved.Token = result.Token;
                    _encryptedPassword = EncryptPassword(userCredentialSaved.Password);
                    userCredentialSaved.Password = _encryptedPassword;
                    _credentialSaver.RequestAsyncSave(userCredentialSaved);
                    // Not awaited, so IsReauthenticateCallDone is cleared while the rerun is still
                    // going.
                    FunctionToCallAsync();
                    IsReauthenticateCallDone = false;
                }, error =>
                {
                    IsReauthenticateCallDone = false;
                    // RetryCount counts failures in a row and is reset to zero on success. If
                    // Retry.Count converts to 3, the first two failures try again and the third
                    // reports the error and logs out.
                    RetryCount += 1;
                    if (RetryCount == Convert.ToInt32(Retry.Count))
                    {
                        IsLoading = false;
                        ReportError(string.Format("Service Error: '{0}'.", error.Message));
                        LogoutCommand.Execute(null);
                        IsDroidNavigation = true;
                    }
                    else
                    {
                        // The flag was cleared above, so this call goes past the guard and tries
                        // again.
                        ReAuthenticateUser(FunctionToCallAsync);
                    }
                });
            }
        }
        #endregion
        #region Commands

        public ICommand ShowTaskListCommand
        {
            get
            {
                // The task list opens with the current credential, as the main screen does.
                return new MvxCommand<TaskType>((TaskType item) =>
                {
                    NavigationService.Navigate<MainViewModel, UserCredential>(CurrentUserCredential).ConfigureAwait(false);
                });
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Reloads the rejected count from storage and then both remote counts. The event
                // argument is not used.
                return new MvxCommand<EventArgs>(async (EventArgs item) =>
                {
                    await RefreshList().ConfigureAwait(false);
                });
            }
        }

        public ICommand ShowAccountCommand
        {
            get
            {
                // The event argument is ignored. The account screen opens with the current
                // credential.
                return new MvxCommand<EventArgs>((EventArgs item) =>
                {
                    NavigationService.Navigate<AccountViewModel, UserCredential>(CurrentUserCredential).ConfigureAwait(false);
                });
            }
        }
            #endregion
        }
}
