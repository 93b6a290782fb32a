/*
 * Backs the task tabs: it pages the new and accepted lists from ITasksService through two Pager
 * objects, reads the rejected list from a per-subscriber local save, and turns list taps into
 * accept, reject, detail and browser actions. Every task service call takes a success callback and
 * an error callback, and each error callback goes through HandleErrorAsync with a retry delegate.
 * When the session has expired, ReAuthenticateUser queues those delegates in _callsAfterSignIn,
 * signs in once with the saved credential, swaps in the new token and replays them. All loads and
 * actions share the base class's single IsLoading flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.Services;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Models;
using BRIRENEX.Mobile.Services;
using Microsoft.AppCenter.Analytics;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.WebBrowser;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    /// <summary>
    /// View model of the three task tabs: the new tasks offered to the vendor, the accepted tasks
    /// and the tasks rejected on this device. The new and accepted lists come from the service a
    /// page at a time; the rejected list is kept in the subscriber's rejected-task file. Every list
    /// is replaced as a whole, so bound views see one property change per load.
    /// </summary>
    public class TaskViewModel : BaseViewModel<UserCredential>
    {
        #region "Declaration"
        private ITasksService TaskService { get; set; }
        private IMvxMessenger Messenger { get; set; }
        public IAuthenticateService AuthenticateService { get; set; }
        public IVDBCalendarService VDBCalendarService { get; set; }
        public IEprocService EprocService { get; set; }
        public IMvxNavigationService NavigationService { get; set; }

        private readonly CredentialSaver _credentialSaver = new CredentialSaver();
        private readonly TaskRejectedSaver _taskRejectSaver = new TaskRejectedSaver();
        /// <summary>
        /// Kept so the subscription lives, because an MvvmCross messenger subscription ends once
        /// its token is disposed or collected.
        /// </summary>
        private readonly MvxSubscriptionToken _collectionChangedToken;

        private ObservableCollection<Models.Task> _taskList = new ObservableCollection<Models.Task>();
        private ObservableCollection<Models.Task> _taskAcceptedList = new ObservableCollection<Models.Task>();
        private ObservableCollection<Models.Task> _taskRejectedList = new ObservableCollection<Models.Task>();
        private int _totalCount;
        private int _totalAcceptCount;
        private bool _isNewListLoaded;
        private bool _isAcceptedListLoaded;
        private bool _isAppRateShowPopup;
        private bool _showRejectPopup;
        /// <summary>
        /// True while a sign-in is running. It is read and written under the _callsAfterSignIn
        /// lock, so concurrent expired-session errors queue their calls instead of each starting a
        /// sign-in.
        /// </summary>
        private bool IsReauthenticateCallDone;
        /// <summary>
        /// Retry delegates waiting for the running sign-in, replayed in order on success; the list
        /// is also the lock object.
        /// </summary>
        private readonly List<Func<Task>> _callsAfterSignIn = new List<Func<Task>>();
        private string _encryptedPassword;
        #endregion

        #region "Constructor"

        /// <summary>
        /// Starts the three loads at once and refreshes them whenever a CollectionChangedMessage
        /// is published.
        /// </summary>
        public TaskViewModel(ITasksService taskService, UserCredential currentUserCredential, IMvxMessenger messenger,
            IAuthenticateService authenticateService, IVDBCalendarService vDBCalendarService, IEprocService eprocService,
            IMvxNavigationService navigationService) : base(navigationService)
        {
            TaskService = taskService;
            CurrentUserCredential = currentUserCredential;
            Messenger = messenger;
            AuthenticateService = authenticateService;
            VDBCalendarService = vDBCalendarService;
            EprocService = eprocService;
            NavigationService = navigationService;

            // A null messenger leaves the token null and nothing subscribed. The refresh task is
            // started, not awaited.
            _collectionChangedToken = Messenger?.Subscribe<CollectionChangedMessage>(message => RefreshList().ConfigureAwait(false));
            // Must come after the assignments above, because RefreshList reads
            // CurrentUserCredential and TaskService before its first await. The constructor
            // returns before any list arrives.
            RefreshList().ConfigureAwait(false);
        }

        #endregion

        #region "Properties"

        /// <summary>
        /// The same pager goes to every new-list request, and each load overwrites Skip, so
        /// overlapping loads share it.
        /// </summary>
        public Pager PagerBase { get; } = new Pager { Top = Constants.PagerTop, Skip = Constants.PagerSkip, OrderBy = Constants.PagerOrder };

        public Pager PagerAcceptBase { get; } = new Pager { Top = Constants.PagerTop, Skip = Constants.PagerSkip, OrderBy = Constants.PagerAcceptedOrder };

        public ObservableCollection<Models.Task> TaskList
        {
            get { return _taskList; }
            set { _taskList = value; RaisePropertyChanged(() => TaskList); }
        }

        public ObservableCollection<Models.Task> TaskAcceptedList
        {
            get { return _taskAcceptedList; }
            set { _taskAcceptedList = value; RaisePropertyChanged(() => TaskAcceptedList); }
        }

        public ObservableCollection<Models.Task> TaskRejectedList
        {
            get { return _taskRejectedList; }
            set { _taskRejectedList = value; RaisePropertyChanged(() => TaskRejectedList); }
        }

        /// <summary>
        /// The number of new tasks the service holds for the vendor, all pages together.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set { _totalCount = value; RaisePropertyChanged(() => TotalCount); }
        }

        public int TotalAcceptCount
        {
            get { return _totalAcceptCount; }
            set { _totalAcceptCount = value; RaisePropertyChanged(() => TotalAcceptCount); }
        }

        /// <summary>
        /// Set after each load of the new list; the views clear it once they have acted on it.
        /// </summary>
        public bool IsNewListLoaded
        {
            get { return _isNewListLoaded; }
            set { _isNewListLoaded = value; RaisePropertyChanged(() => IsNewListLoaded); }
        }

        public bool IsAcceptedListLoaded
        {
            get { return _isAcceptedListLoaded; }
            set { _isAcceptedListLoaded = value; RaisePropertyChanged(() => IsAcceptedListLoaded); }
        }

        public bool IsAppRateShowPopup
        {
            get { return _isAppRateShowPopup; }
            set { _isAppRateShowPopup = value; RaisePropertyChanged(() => IsAppRateShowPopup); }
        }

        /// <summary>
        /// Asks the rejected tab to explain that a rejected task has no details to show.
        /// </summary>
        public bool ShowRejectPopup
        {
            get { return _showRejectPopup; }
            set { _showRejectPopup = value; RaisePropertyChanged(() => ShowRejectPopup); }
        }

        #endregion

        #region "Commands"

        /// <summary>
        /// Each command getter builds a new command object on every read.
        /// </summary>
        public IMvxCommand RefreshCommand => new MvxCommand(() => RefreshList().ConfigureAwait(false));

        /// <summary>
        /// Reloads only the first page of new tasks, replacing the list; the other two lists stay
        /// as they are.
        /// </summary>
        public IMvxCommand NewRefreshCommand => new MvxCommand(() => LoadTaskListAsync(0).ConfigureAwait(false));

        public IMvxCommand AcceptRefreshCommand => new MvxCommand(() => LoadAcceptedTaskListAsync(0).ConfigureAwait(false));

        /// <summary>
        /// Loads the next page of new tasks, while the service has more than the list shows.
        /// </summary>
        public ICommand LoadCommand => new MvxCommand<EventArgs>(item =>
        {
            // E.g. 20 shown of a TotalCount of 45 asks for skip 20, then 40; once 45 are shown,
            // further scroll events do nothing. IsLoading is shared, so an accepted-list load in
            // flight also blocks this one.
            if (!IsLoading && TaskList.Count < TotalCount)
                LoadTaskListAsync(TaskList.Count).ConfigureAwait(false);
        });

        public ICommand LoadAcceptedTaskCommand => new MvxCommand<EventArgs>(item =>
        {
            if (!IsLoading && TaskAcceptedList.Count < TotalAcceptCount)
                LoadAcceptedTaskListAsync(TaskAcceptedList.Count).ConfigureAwait(false);
        });

        /// <summary>
        /// Refreshes after an accept or reject made on another screen: the new list always, then
        /// the accepted list after an accept or the rejected list after a reject.
        /// </summary>
        public ICommand DroidRefreshCommand => new MvxCommand<StackHelper>(stackHelper =>
        {
            // Without a helper, all three lists reload.
            if (stackHelper == null)
            {
                RefreshList().ConfigureAwait(false);
                return;
            }
            LoadTaskListAsync(0).ConfigureAwait(false);
            if (stackHelper.IsAccept)
                LoadAcceptedTaskListAsync(0).ConfigureAwait(false);
            else
                LoadTaskRejectedList();
        });

        public ICommand ShowDetailCommand => new MvxCommand<Models.Task>(item =>
        {
            // The credential travels to the detail screen as a JSON string.
            var userCredential = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().SerializeObject(CurrentUserCredential);
            NavigationService.Navigate<TaskDetailViewModel, TaskDetailViewModel.Nav>(new TaskDetailViewModel.Nav { Id = item.Id, CurrentUser = userCredential, Flag = item.Flag });
        });

        /// <summary>
        /// Rejected tasks open no detail screen; the tap only raises the popup flag.
        /// </summary>
        public ICommand ShowRejectedDetailCommand => new MvxCommand<Models.Task>(item => ShowRejectPopup = true);

        public ICommand AcceptCommand => new MvxCommand<Models.Task>(item => AcceptTaskAsync(item).ConfigureAwait(false));

        public ICommand RejectCommand => new MvxCommand<Models.Task>(item => RejectTaskAsync(item).ConfigureAwait(false));

        /// <summary>
        /// Reads the accepted task's details and opens it in the online editor.
        /// </summary>
        public ICommand GetTaskDetailsForTranslateCommand => new MvxCommand<Models.Task>(item => GetTaskDetailsForTranslateAsync(item).ConfigureAwait(false));

        #endregion

        #region "Loads"

        private async Task RefreshList()
        {
            LoadTaskRejectedList();
            // The rejected list is read synchronously first. The two service loads then run side
            // by side, and this task ends when both have ended.
            await Task.WhenAll(LoadTaskListAsync(0), LoadAcceptedTaskListAsync(0));
        }

        /// <summary>
        /// Skip 0 replaces the list; any other skip appends that page to it.
        /// </summary>
        private async Task LoadTaskListAsync(int skip)
        {
            IsLoading = true;
            PagerBase.Skip = skip;
            await TaskService.GetTaskListAsync(CurrentUserCredential.Token, PagerBase,
                (TaskListResult result) =>
                {
                    var items = result.Items ?? new ObservableCollection<Models.Task>();
                    // Count is the service's total over all pages, sent as text, so int.Parse
                    // needs a whole number there.
                    TotalCount = int.Parse(result.Count);
                    // E.g. skip 20 with 20 shown and a page of 20 gives a new collection of 40
                    // items, raising one TaskList change rather than one per item.
                    TaskList = new ObservableCollection<Models.Task>(skip == 0 ? items : TaskList.Concat(items));
                    IsLoading = false;
                    // Set true after every successful load, raising a change even if it was
                    // already true.
                    IsNewListLoaded = true;
                },
                async (error) => await HandleErrorAsync(error, () => LoadTaskListAsync(skip)));
        }

        /// <summary>
        /// Same flow as LoadTaskListAsync, using the accepted pager, TotalAcceptCount and
        /// IsAcceptedListLoaded.
        /// </summary>
        private async Task LoadAcceptedTaskListAsync(int skip)
        {
            IsLoading = true;
            PagerAcceptBase.Skip = skip;
            await TaskService.GetAcceptTaskListAsync(CurrentUserCredential.Token, PagerAcceptBase,
                (TaskListResult result) =>
                {
                    var items = result.Items ?? new ObservableCollection<Models.Task>();
                    TotalAcceptCount = int.Parse(result.Count);
                    TaskAcceptedList = new ObservableCollection<Models.Task>(skip == 0 ? items : TaskAcceptedList.Concat(items));
                    IsLoading = false;
                    IsAcceptedListLoaded = true;
                },
                async (error) => await HandleErrorAsync(error, () => LoadAcceptedTaskListAsync(skip)));
        }

        private void LoadTaskRejectedList()
        {
            var listOfTask = new List<Models.Task>();
            // Fills listOfTask with the subscriber's saved rejections through the out argument.
            _taskRejectSaver.RequestAsyncLoad(out listOfTask, CurrentUserCredential.SubscriberId);
            // Newest rejection first, by the RejectedDate stamped when the reject succeeded.
            TaskRejectedList = new ObservableCollection<Models.Task>(listOfTask.OrderByDescending(task => task.RejectedDate));
        }

        #endregion

        #region "Accept and reject"

        private async Task AcceptTaskAsync(Models.Task item)
        {
            IsLoading = true;
            await TaskService.AcceptTaskAsync(item.Id, CurrentUserCredential.Token,
                (TaskAcceptedResult result) =>
                {
                    Analytics.TrackEvent("Task Accepted from List screen", new Dictionary<string, string> {
                        { "Task Name", item.JobName },
                        { "Project Name", item.ProjectName },
                        { "Platform", CurrentUserCredential.PlatformType },
                        { "Device", CurrentUserCredential.DeviceType }
                    });
                    // Not awaited, so the rating check can run before the refreshed lists arrive.
                    RefreshList().ConfigureAwait(false);
                    ShowAppRatePopupWhenDue();
                },
                async (error) => await HandleErrorAsync(error, () => AcceptTaskAsync(item)));
        }

        /// <summary>
        /// A rejected task is stamped with the time and appended to the subscriber's saved list.
        /// </summary>
        private async Task RejectTaskAsync(Models.Task item)
        {
            IsLoading = true;
            await TaskService.RejectTaskAsync(item.Id, CurrentUserCredential.Token,
                (TaskRejectedResult result) =>
                {
                    // Stamped in UTC; the rejected tab sorts by this value.
                    item.RejectedDate = DateTime.UtcNow;
                    Analytics.TrackEvent("Task Rejected from List screen", new Dictionary<string, string> {
                        { "Task Name", item.JobName },
                        { "Project Name", item.ProjectName },
                        { "Platform", CurrentUserCredential.PlatformType },
                        { "Device", CurrentUserCredential.DeviceType }
                    });
                    var savedRejectedList = new List<Models.Task>();
                    // Read, append, write back: the subscriber's whole saved list is rewritten
                    // with the new task at its end.
                    _taskRejectSaver.RequestAsyncLoad(out savedRejectedList, CurrentUserCredential.SubscriberId);
                    savedRejectedList.Add(item);
                    _taskRejectSaver.RequestAsyncSave(new ObservableCollection<Models.Task>(savedRejectedList), CurrentUserCredential.SubscriberId);
                    // The refresh comes after the save, so LoadTaskRejectedList reads the saved
                    // list that now holds this task.
                    RefreshList().ConfigureAwait(false);
                },
                async (error) => await HandleErrorAsync(error, () => RejectTaskAsync(item)));
        }

        /// <summary>
        /// Same rule as the detail screen: never answered, or a "remind me later" date that has come.
        /// </summary>
        private void ShowAppRatePopupWhenDue()
        {
            UserCredential credentials;
            _credentialSaver.RequestAsyncLoad(out credentials);
            // Without a saved username, no prompt is raised.
            if (credentials.Username == null)
                return;
            // E.g. RemindMeLater with a remind date of today or earlier shows the prompt; a date
            // of tomorrow does not, and any other status never does.
            if (credentials.AppRateStatus == AppRateStausEnum.NotRated
                || (credentials.AppRateStatus == AppRateStausEnum.RemindMeLater && credentials.AppRateRemindDate <= DateTime.Today))
            {
                IsAppRateShowPopup = true;
            }
        }

        private async Task GetTaskDetailsForTranslateAsync(Models.Task item)
        {
            await TaskService.GetTaskAsync(item.Id, CurrentUserCredential.Token,
                (Models.Task result) =>
                {
                    // Only the two CTE task types, matched case-insensitively, with a non-empty
                    // ExternalLink can be opened.
                    if ((string.Equals(result.TaskType, "CteHuman", StringComparison.OrdinalIgnoreCase) || string.Equals(result.TaskType, "CteHumanReview", StringComparison.OrdinalIgnoreCase))
                        && !string.IsNullOrEmpty(result.ExternalLink))
                    {
                        Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(result.ExternalLink);
                    }
                    else
                    {
                        ReportError("This task is not CTE-enabled, so it cannot be opened on a mobile device");
                    }
                },
                async (error) => await HandleErrorAsync(error, () => GetTaskDetailsForTranslateAsync(item)));
        }

        #endregion

        #region "Reauthenticate process"

        /// <summary>
        /// An expired session is signed in again silently when the password was saved, and the
        /// call is repeated; otherwise the error is reported and loading stops.
        /// </summary>
        private async Task HandleErrorAsync(Exception error, Func<Task> functionToCallAsync)
        {
            // An expired session is recognised only by the exact Message "Reauthenticate". Without
            // a saved password, it becomes the session-expired message below.
            if (error.Message == "Reauthenticate" && CurrentUserCredential.IsSavePassword)
            {
                await ReAuthenticateUser(functionToCallAsync);
            }
            else
            {
                IsLoading = false;
                ReportError(error.Message == "Reauthenticate" ? ErrorMessage.SessionExpiredMessage : error.Message);
            }
        }

        /// <summary>
        /// Signs in with the saved credential, stores the new token and repeats every call that
        /// met the expired session meanwhile; after Retry.Count failed sign-ins the user is logged
        /// out.
        /// </summary>
        public async Task ReAuthenticateUser(Func<Task> FunctionToCallAsync)
        {
            // Every caller queues its delegate, but only the first passes the flag and signs in.
            // E.g. two loads failing together: the first queues and signs in, the second queues
            // and returns at once, and both are replayed on success.
            lock (_callsAfterSignIn)
            {
                if (FunctionToCallAsync != null)
                    _callsAfterSignIn.Add(FunctionToCallAsync);
                if (IsReauthenticateCallDone)
                    return;
                IsReauthenticateCallDone = true;
            }
            UserCredential userCredentialSaved;
            _credentialSaver.RequestAsyncLoad(out userCredentialSaved);
            // The saved Password goes through DecryptPassword for the sign-in and through
            // EncryptPassword again before the credential is saved back.
            userCredentialSaved.Password = DecryptPassword(userCredentialSaved.Password);
            await AuthenticateService.AuthenticateAsync(userCredentialSaved, result =>
            {
                RetryCount = 0;
                // The replayed loads read CurrentUserCredential.Token at call time, so they pick
                // up this token; the saved copy gets it too.
                CurrentUserCredential.Token = userCredentialSaved.Token = result.Token;
                _encryptedPassword = EncryptPassword(userCredentialSaved.Password);
                userCredentialSaved.Password = _encryptedPassword;
                _credentialSaver.RequestAsyncSave(userCredentialSaved);
                List<Func<Task>> calls;
                lock (_callsAfterSignIn)
                {
                    // The queue is copied and cleared under the lock, then replayed outside it, so
                    // a replayed call that fails again can queue itself and start a fresh sign-in.
                    calls = new List<Func<Task>>(_callsAfterSignIn);
                    _callsAfterSignIn.Clear();
                    IsReauthenticateCallDone = false;
                }
                // Replayed calls are started, not awaited.
                calls.ForEach(call => call());
            }, error =>
            {
                // Dropping the flag first lets the retry below pass the guard and sign in again.
                lock (_callsAfterSignIn) IsReauthenticateCallDone = false;
                RetryCount += 1;
                // RetryCount counts failed sign-ins in a row, and success resets it. E.g. with a
                // Retry.Count of 3, the first two failures sign in again and the third drops the
                // queue and logs out.
                if (RetryCount == Convert.ToInt32(Retry.Count))
                {
                    // Queued calls are dropped so none is replayed after the logout.
                    lock (_callsAfterSignIn) _callsAfterSignIn.Clear();
                    IsLoading = false;
                    ReportError(string.Format("Service Error: '{0}'.", error.Message));
                    LogoutCommand.Execute(null);
                    IsDroidNavigation = true;
                }
                else
                {
                    // A null delegate queues nothing and only starts another sign-in, which is not
                    // awaited.
                    ReAuthenticateUser(null);
                }
            });
        }

        #endregion
    }
}
