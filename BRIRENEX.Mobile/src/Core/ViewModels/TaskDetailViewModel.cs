/*
 * Shows one task's details and lets the user accept it, reject it or open it in an external
 * browser. Initialize turns the navigation parameter into CurrentUserCredential, creates a
 * settings or account view model depending on the platform string, and then loads the task by id.
 * Every service call uses a success delegate and an error delegate. When the error message is
 * "Reauthenticate" and the password is saved, the stored credential is decrypted, used to sign in
 * again, re-encrypted and saved, and then the original call is run again. RetryCount counts failed
 * sign-ins up to Retry.Count, at which point the user is logged out. A rejection is added to the
 * locally saved rejected list, and assigning that list saves it and leaves the screen.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.Services;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.Services;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.ViewModels;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    /// <summary>
    /// The base view model is typed by Nav, so the navigation parameter reaches Initialize as
    /// _parameter.
    /// </summary>
    public class TaskDetailViewModel : BaseViewModel<TaskDetailViewModel.Nav>
    {
        #region Properties
        public IAuthenticateService AuthenticateService { get; set; }
        public IVDBCalendarService VDBCalendarService { get; set; }
        public IEprocService EprocService { get; set; }
        public ICTEService CTEService { get; set; }
        /// <summary>
        /// Each of these savers is created per instance rather than injected. The task-list savers
        /// key their storage by SubscriberId, so CurrentUserCredential must be set before they are
        /// used.
        /// </summary>
        private readonly CredentialSaver _credentialSaver = new CredentialSaver();
        private readonly TaskAcceptedSaver _taskAcceptSaver = new TaskAcceptedSaver();
        private readonly TaskRejectedSaver _taskRejectSaver = new TaskRejectedSaver();
        /// <summary>
        /// Stays null until GetTaskAsync succeeds; the view binds to it through the Task property.
        /// </summary>
        private Task _task;

        /// <summary>
        /// Both lists are replaced as a whole through their setters, never changed in place,
        /// because only the setter saves and navigates.
        /// </summary>
        private ObservableCollection<Task> _taskAcceptedList = new ObservableCollection<Task>();
        private ObservableCollection<Task> _taskRejectedList = new ObservableCollection<Task>();
        /// <summary>
        /// Receives the message from a successful accept result.
        /// </summary>
        private string _detailsacceptedresult;
        /// <summary>
        /// Set to true in the success callbacks and to false as soon as an error callback starts,
        /// before any retry.
        /// </summary>
        private bool _isTaskAcceptedRejected;
        /// <summary>
        /// Read only on non-phone devices, where it decides whether to open the feedback screen
        /// after accepting or rejecting.
        /// </summary>
        private bool _isMultiTask;
        private bool _isAppRateShowPopup;
        public IMvxNavigationService NavigationService { get; set; }
        private SettingsViewModel _settingsView;
        private AccountViewModel _accountView;
        /// <summary>
        /// Holds the password as last re-encrypted after a successful sign-in, which is the form
        /// written back to the credential store.
        /// </summary>
        private string _encryptedPassword;
        private bool _isProgressbarAvailable;
        private string _taskProgressValue;

        #endregion
        #region Constructor

        /// <summary>
        /// Only the navigation service goes to the base; TaskService is stored here in its own
        /// public property.
        /// </summary>
        public TaskDetailViewModel(ITasksService taskService,
            IMvxMessenger messenger,
            IAuthenticateService authenticateService,
            IVDBCalendarService vDBCalendarService,
            IEprocService eprocService,
            ICTEService cteService,
            IMvxNavigationService navigationService) : base(navigationService)
        {
            EprocService = eprocService;
            AuthenticateService = authenticateService;
            TaskService = taskService;
            VDBCalendarService = vDBCalendarService;
            CTEService = cteService;
            NavigationService = navigationService;
        }
        #endregion

        #region Properties
        public AccountViewModel AccountView
        {
            get => _accountView;
            set
            {
                _accountView = value;
                RaisePropertyChanged(() => AccountView);
            }
        }
        public SettingsViewModel SettingsView
        {
            get => _settingsView;
            set
            {
                _settingsView = value;
                RaisePropertyChanged(() => SettingsView);

            }
        }
        public ITasksService TaskService { get; set; }

        /// <summary>
        /// The setter has side effects beyond storing the value: it saves the list for the current
        /// subscriber and leaves the screen. Adding items to the collection returned by the getter
        /// triggers neither.
        /// </summary>
        public ObservableCollection<Task> TaskAcceptedList
        {
            get => _taskAcceptedList;
            set
            {
                _taskAcceptedList = value;
                // Needs CurrentUserCredential to be non-null, which Initialize guarantees only
                // when a navigation parameter was given.
                _taskAcceptSaver.RequestAsyncSave(_taskAcceptedList, CurrentUserCredential.SubscriberId);
                // Clearing the back stack means the back button cannot return to this detail
                // screen.
                ShowViewModelAndClearBackStack<MainViewModel, UserCredential>(CurrentUserCredential);
            }
        }
        /// <summary>
        /// RejectTaskAsync assigns this after adding the rejected task, so saving and navigating
        /// both run from here.
        /// </summary>
        public ObservableCollection<Task> TaskRejectedList
        {
            get => _taskRejectedList;
            set
            {
                _taskRejectedList = value;
                _taskRejectSaver.RequestAsyncSave(_taskRejectedList, CurrentUserCredential.SubscriberId);

                
                // DeviceType is stored as a string, so it is compared with the enum member's name.
                if (CurrentUserCredential.DeviceType == DeviceType.Phone.ToString())
                {
                    ShowViewModelAndClearBackStack<MainViewModel, UserCredential>(CurrentUserCredential);                   
                }
                else
                {
                    // On a non-phone device with IsMultiTask false, nothing navigates and the
                    // detail screen stays visible.
                    if (IsMultiTask)
                    {

                        // The credential is passed on as a JSON string, the same form Initialize
                        // expects in Nav.CurrentUser.
                        FeedbackViewModel.FeedbackSettings settings = new FeedbackViewModel.FeedbackSettings();
                        var converter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                        settings.CurrentUser = converter.SerializeObject(CurrentUserCredential);

                        NavigationService.Navigate<FeedbackViewModel, FeedbackViewModel.FeedbackSettings>(settings);
                    }
                }

            }
        }
        /// <summary>
        /// This is the app's task model, not System.Threading.Tasks.Task, which is why the async
        /// methods spell out the threading type in full.
        /// </summary>
        public Task Task
        {
            get => _task;
            set
            {
                _task = value;
                RaisePropertyChanged(() => Task);
            }
        }
        public string DetailsAcceptedResult
        {
            get => _detailsacceptedresult;
            set
            {
                _detailsacceptedresult = value;
                RaisePropertyChanged(() => DetailsAcceptedResult);
            }
        }
        public bool IsTaskAcceptedRejected
        {
            get => _isTaskAcceptedRejected;
            set
            {
                _isTaskAcceptedRejected = value;
                RaisePropertyChanged(() => IsTaskAcceptedRejected);
            }
        }
        public bool IsMultiTask
        {
            get => _isMultiTask;
            set
            {
                _isMultiTask = value;
                RaisePropertyChanged(() => IsMultiTask);
            }
        }
        public bool IsAppRateShowPopup
        {
            get => _isAppRateShowPopup;
            set
            {
                _isAppRateShowPopup = value;
                RaisePropertyChanged(() => IsAppRateShowPopup);
            }
        }

        public bool IsProgressbarAvailable
        {
            get => _isProgressbarAvailable;
            set
            {
                _isProgressbarAvailable = value;
                RaisePropertyChanged(() => IsProgressbarAvailable);
            }
        }

        public string TaskProgressValue
        {
            get => _taskProgressValue;
            set
            {
                _taskProgressValue = value;
                RaisePropertyChanged(() => TaskProgressValue);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Despite its name, the command does not translate; NavigateToUrl either opens the task's
        /// external link or reports an error. A new command is built on every read.
        /// </summary>
        public ICommand TranslateCommand
        {
            get
            {

                return new MvxCommand<Task>(async (Task TaskObject) =>
                {
                    await NavigateToUrl(TaskObject);
                });
            }
        }
        public ICommand AcceptCommand
        {
            get
            {
                // Each read builds a new command. The flag is switched on when the command runs.
                return new MvxCommand<Task>(async (Task item) =>
                {
                    IsLoading = true;
                    // With ConfigureAwait(false), whatever follows the await may resume off the
                    // captured context.
                    await AcceptTaskAsync(item).ConfigureAwait(false);
                });
            }
        }
        /// <summary>
        /// Works like AcceptCommand: the loading flag is turned on before the service call, and the
        /// callbacks turn it off.
        /// </summary>
        public ICommand RejectCommand
        {
            get
            {
                return new MvxCommand<Task>(async (Task item) =>
                {
                    IsLoading = true;
                    await RejectTaskAsync(item).ConfigureAwait(false);
                });
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The service reports the outcome through delegates rather than a return value. The
        /// success delegate records the message, logs analytics, navigates and may ask for an app
        /// rating; the error delegate may sign in again and rerun this same method for the item.
        /// </summary>
        private async System.Threading.Tasks.Task AcceptTaskAsync(Task item)
        {
            await TaskService.AcceptTaskAsync(item.Id,
                                              CurrentUserCredential.Token,
                                              (TaskAcceptedResult result) =>
                                              {
                                                  // The message is shown as it comes from the service.
                                                  DetailsAcceptedResult = result.Message;


                                                  // The event records the job and project names along
                                                  // with the platform and device strings from the
                                                  // current credential.
                                                  Analytics.TrackEvent("Task Accepted from Detail screen", new Dictionary<string, string> {
                            { "Task Name", item.JobName },
                            { "Project Name", item.ProjectName },
                            { "Platform", CurrentUserCredential.PlatformType },
                            { "Device", CurrentUserCredential.DeviceType }
                        });

                                                  // Accepting navigates here directly instead of
                                                  // through TaskAcceptedList, so the accepted-task
                                                  // list is not assigned on this path.
                                                  if (CurrentUserCredential.DeviceType == DeviceType.Phone.ToString())
                                                  {
                                                      ShowViewModelAndClearBackStack<MainViewModel, UserCredential>(CurrentUserCredential);                                                      
                                                  }
                                                  else
                                                  {

                                                      if (IsMultiTask)
                                                      {
                                                          

                                                          FeedbackViewModel.FeedbackSettings settings = new FeedbackViewModel.FeedbackSettings();
                                                          var converter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();                                                          
                                                          settings.CurrentUser = converter.SerializeObject(CurrentUserCredential);
                                                          NavigationService.Navigate<FeedbackViewModel, FeedbackViewModel.FeedbackSettings>(settings);
                                                      }
                                                  }
                                                  // The loading flag is cleared only after navigation
                                                  // has been started.
                                                  IsLoading = false;
                                                  IsTaskAcceptedRejected = true;
                                                  // The new instance is replaced by the out argument;
                                                  // it only gives the variable a starting value.
                                                  var credentials = new UserCredential();
                                                  _credentialSaver.RequestAsyncLoad(out credentials);
                                                  // A null Username is treated as no stored
                                                  // credential, and the rating prompt is skipped.
                                                  if (credentials.Username != null)
                                                  {
                                                      // The prompt opens when the app has not been rated,
                                                      // or when the user chose remind-me-later and the
                                                      // remind date has arrived.
                                                      if (credentials.AppRateStatus == AppRateStausEnum.NotRated)
                                                      {
                                                          IsAppRateShowPopup = true;
                                                      }
                                                      else if (credentials.AppRateStatus == AppRateStausEnum.RemindMeLater)
                                                      {
                                                          var currentDate = DateTime.Today;
                                                          // DateTime.Today is midnight, so a remind date at
                                                          // today 00:00 opens the prompt, while one at today
                                                          // 15:00 does not until the next day.
                                                          if (credentials.AppRateRemindDate <= currentDate)
                                                          {
                                                              IsAppRateShowPopup = true;
                                                          }
                                                      }
                                                  }
                                              },
                                              async (Exception error) =>
                                              {
                                                  // The flag is reset before deciding whether to
                                                  // retry, so it stays false while a retry is in
                                                  // progress.
                                                  IsTaskAcceptedRejected = false;


                                                  // Only the exact message "Reauthenticate" together
                                                  // with a saved password leads to a silent sign-in.
                                                  // AcceptTaskAsync is passed in so the same item is
                                                  // accepted again with the new token.
                                                  if (error.Message == "Reauthenticate"
                                                      && CurrentUserCredential.IsSavePassword)
                                                  {
                                                      await ReAuthenticateUserAcceptRejectTask(CurrentUserCredential, item, AcceptTaskAsync);
                                                  }
                                                  else
                                                  {

                                                      // On the retry branch the loading flag stays on; it
                                                      // is cleared here only when no retry happens.
                                                      IsLoading = false;

                                                      // An expired session with no saved password shows
                                                      // the fixed session-expired text instead of the raw
                                                      // message.
                                                      if (error.Message == "Reauthenticate")
                                                      {
                                                          ReportError(ErrorMessage.SessionExpiredMessage);
                                                      }
                                                      else
                                                      {
                                                          ReportError(error.Message);
                                                      }
                                                  }
                                              });
        }
        /// <summary>
        /// On success the item is stamped and added to the saved rejected list; errors follow the
        /// same retry rules as accepting.
        /// </summary>
        private async System.Threading.Tasks.Task RejectTaskAsync(Task item)
        {
            await TaskService.RejectTaskAsync(item.Id,
                                              CurrentUserCredential.Token,
                                              (TaskRejectedResult result) =>
                                              {
                                                  // The rejection time is stamped in UTC before the
                                                  // item is saved.
                                                  item.RejectedDate = DateTime.UtcNow;
                                                  Analytics.TrackEvent("Task Rejected from Detail screen", new Dictionary<string, string> {
                            { "Task Name", item.JobName },
                            { "Project Name", item.ProjectName },
                            { "Platform", CurrentUserCredential.PlatformType },
                            { "Device", CurrentUserCredential.DeviceType }
                        });
                                                  // Reads the rejected tasks already stored for this
                                                  // subscriber so the new one is added to them rather
                                                  // than replacing them.
                                                  var savedRejectedList = new List<Task>();
                                                  _taskRejectSaver.RequestAsyncLoad(out savedRejectedList,
                                                                                    CurrentUserCredential.SubscriberId);
                                                  // Nothing checks whether the item is already in the
                                                  // list, so rejecting the same task twice stores it
                                                  // twice.
                                                  savedRejectedList.Add(item);
                                                  // This assignment saves the list and, depending on
                                                  // the device type, navigates away through the
                                                  // property setter.
                                                  TaskRejectedList = new ObservableCollection<Task>(savedRejectedList);
                                                  // These flags are set after the setter has already
                                                  // asked for navigation.
                                                  IsLoading = false;
                                                  IsTaskAcceptedRejected = true;
                                              },
                                              async (Exception error) =>
                                              {
                                                  IsTaskAcceptedRejected = false;
                                                  if (error.Message == "Reauthenticate"
                                                      && CurrentUserCredential.IsSavePassword)
                                                  {

                                                      await ReAuthenticateUserAcceptRejectTask(CurrentUserCredential, item, RejectTaskAsync);
                                                  }
                                                  else
                                                  {
                                                      IsLoading = false;
                                                      if (error.Message == "Reauthenticate")
                                                      {
                                                          ReportError(ErrorMessage.SessionExpiredMessage);
                                                      }
                                                      else
                                                      {

                                                          ReportError(error.Message);
                                                      }
                                                  }
                                              });
        }
        /// <summary>
        /// Only tasks whose type is CteHuman or CteHumanReview (case ignored) and that have a
        /// non-empty ExternalLink are opened in the browser; every other task reports an error.
        /// </summary>
        private async System.Threading.Tasks.Task NavigateToUrl(Task taskObject)
        {

            if ((string.Equals(taskObject.TaskType, "CteHuman", StringComparison.OrdinalIgnoreCase) || string.Equals(taskObject.TaskType, "CteHumanReview", StringComparison.OrdinalIgnoreCase))
                && !string.IsNullOrEmpty(taskObject.ExternalLink))
            {
                Mvx.IoCProvider.Resolve<IMvxWebBrowserTask>().ShowWebPage(taskObject.ExternalLink);

                Analytics.TrackEvent("Edit task in CTE editor", new Dictionary<string, string> {
            { "Task Name", taskObject.JobName },
            { "Project Name", taskObject.ProjectName },
            { "User Name" , CurrentUserCredential.Username},
            { "Platform", CurrentUserCredential.PlatformType },
            { "DeviceType", CurrentUserCredential.DeviceType }
        });
                // A zero delay completes at once and only gives the async method something to
                // await.
                await System.Threading.Tasks.Task.Delay(0);
            }
            else
            {
                ReportError("This task is not CTE-enabled, so it cannot be opened on a mobile device");
            }
        }

        /// <summary>
        /// With no navigation parameter, nothing is loaded and CurrentUserCredential stays unset.
        /// </summary>
        public override async System.Threading.Tasks.Task Initialize()
        {
            if (_parameter != null)
            {
                var navigation = _parameter;

                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

                // Every later service call takes its token from this deserialized credential.
                CurrentUserCredential = jsonConverter.DeserializeObject<UserCredential>(navigation.CurrentUser);


                // The platform string picks the helper view model: "ws" gets a settings view,
                // "wp81" gets an account view, and any other platform gets neither.
                if (CurrentUserCredential.PlatformType == Platform.ws.ToString())
                {
                    SettingsView = new SettingsViewModel(AuthenticateService, NavigationService);
                }
                else if (CurrentUserCredential.PlatformType == Platform.wp81.ToString())
                {

                    AccountView = new AccountViewModel(AuthenticateService, VDBCalendarService, EprocService, NavigationService);

                }
                // The loading flag is turned off inside the load callbacks, not after this await.
                IsLoading = true;
                await LoadTaskDetailAsync(navigation, CurrentUserCredential).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// The parameter named CurrentUserCredential hides the property inside this method. After a
        /// sign-in retry, ReAuthenticateUser passes the saved credential, so the refreshed token is
        /// the one used.
        /// </summary>
        private async System.Threading.Tasks.Task LoadTaskDetailAsync(Nav navigation, UserCredential CurrentUserCredential)
        {
            await TaskService.GetTaskAsync(navigation.Id,
                                           CurrentUserCredential.Token,
                                           (Task result) =>
                                           {
                                               // Flag comes from the navigation parameter and
                                               // overrides whatever value the service returned.
                                               result.Flag = navigation.Flag;
                                               // Empty or whitespace instructions get a
                                               // placeholder. On Droid it is translated into the
                                               // app language culture, and on other platforms it
                                               // stays in English.
                                               if (string.IsNullOrWhiteSpace(result.JobInstructions))
                                               {
                                                   if (CurrentUserCredential.PlatformType == Platform.Droid.ToString())
                                                   {
                                                       var culture = new CultureInfo(Mvx.IoCProvider.Resolve<ILanguageDetail>().GetAppLanguage());
                                                       result.JobInstructions = BaseViewModel<object>.TranslationManager.Translate("No instructions are available for this job", culture);

                                                   }
                                                   else
                                                   {
                                                       result.JobInstructions = "No instructions are available for this job";
                                                   }
                                               }
                                               // The contact name gets the same placeholder
                                               // treatment, with its own text.
                                               if (string.IsNullOrWhiteSpace(result.JobContactFullName))
                                               {
                                                   if (CurrentUserCredential.PlatformType == Platform.Droid.ToString())
                                                   {
                                                       var culture = new CultureInfo(Mvx.IoCProvider.Resolve<ILanguageDetail>().GetAppLanguage());
                                                       result.JobContactFullName = BaseViewModel<object>.TranslationManager.Translate("No contact information is available for this job", culture);

                                                   }
                                                   else
                                                   {
                                                       result.JobContactFullName = "No contact information is available for this job";
                                                   }
                                               }

                                               // The task is assigned only after both placeholders
                                               // are filled, so the view receives the final text in
                                               // a single change notification.
                                               Task = result;

                                               Analytics.TrackEvent("Task Viewed", new Dictionary<string, string> {
                { "Task Name", Task.JobName },
                { "Project Name", Task.ProjectName },
                { "User Name" , CurrentUserCredential.Username},
                { "Platform", CurrentUserCredential.PlatformType },
                { "DeviceType", CurrentUserCredential.DeviceType }
            });
                                               IsLoading = false;
                                           },
                                           async (Exception error) =>
                                           {
                                               // On retry, this method passes itself so the load
                                               // runs again with the navigation parameter and the
                                               // refreshed credential.
                                               if (error.Message == "Reauthenticate"
                                                   && CurrentUserCredential.IsSavePassword)
                                               {
                                                   await ReAuthenticateUser(navigation, LoadTaskDetailAsync);
                                               }
                                               else
                                               {

                                                   IsLoading = false;
                                                   if (error.Message == "Reauthenticate")
                                                   {
                                                       ReportError(ErrorMessage.SessionExpiredMessage);
                                                   }
                                                   else
                                                   {
                                                       ReportError(error.Message);
                                                   }
                                               }
                                           });
        }
        /// <summary>
        /// Reloads the stored credential and decrypts its password before signing in. On success it
        /// resets RetryCount, copies the new token into both the current and the saved credential,
        /// re-encrypts and saves, then runs the given function. On failure it signs in again until
        /// the retry limit is reached.
        /// </summary>
        private async System.Threading.Tasks.Task ReAuthenticateUser(Nav navigation, Func<Nav, UserCredential, System.Threading.Tasks.Task> FunctionToCallAsync)
        {
            UserCredential userCredentialSaved;
            _credentialSaver.RequestAsyncLoad(out userCredentialSaved);
            // The password is kept encrypted in storage and decrypted only for the sign-in call.
            userCredentialSaved.Password = DecryptPassword(userCredentialSaved.Password);
            await AuthenticateService.AuthenticateAsync(userCredentialSaved,
                                                        (UserCredential result) =>
                                                        {
                                                            RetryCount = 0;
                                                            // The token is written to both objects so that the
                                                            // saved credential and the in-memory one agree.
                                                            CurrentUserCredential.Token = userCredentialSaved.Token = result.Token;
                                                            _encryptedPassword = EncryptPassword(userCredentialSaved.Password);
                                                            userCredentialSaved.Password = _encryptedPassword;
                                                            _credentialSaver.RequestAsyncSave(userCredentialSaved);
                                                            FunctionToCallAsync(navigation, userCredentialSaved).ConfigureAwait(false);
                                                        },
                                                        (Exception error) =>
                                                        {
                                                            RetryCount++;
                                                            // RetryCount is reset on success and when giving up,
                                                            // so it counts consecutive failures. If Retry.Count
                                                            // were 3, the first two failures would retry and the
                                                            // third would log the user out.
                                                            if (RetryCount == Convert.ToInt32(Retry.Count))
                                                            {
                                                                RetryCount = 0;
                                                                IsLoading = false;
                                                                ReportError($"Service Error: '{error.Message}'.");
                                                                // The logout runs before the navigation flag is set.
                                                                LogoutCommand.Execute(null);
                                                                IsDroidNavigation = true;
                                                            }
                                                            else
                                                            {
                                                                ReAuthenticateUser(navigation, FunctionToCallAsync);
                                                            }
                                                        });
        }

        private async System.Threading.Tasks.Task ReAuthenticateUserAcceptRejectTask(UserCredential CurrentUserCredential, Task item, Func<Task, System.Threading.Tasks.Task> FunctionToCallAsync)
        {
            UserCredential userCredentialSaved;
            _credentialSaver.RequestAsyncLoad(out userCredentialSaved);
            userCredentialSaved.Password = DecryptPassword(userCredentialSaved.Password);
            await AuthenticateService.AuthenticateAsync(userCredentialSaved,
                                                        (UserCredential result) =>
                                                        {
                                                            RetryCount = 0;
                                                            CurrentUserCredential.Token = userCredentialSaved.Token = result.Token;
                                                            _encryptedPassword = EncryptPassword(userCredentialSaved.Password);
                                                            userCredentialSaved.Password = _encryptedPassword;
                                                            _credentialSaver.RequestAsyncSave(userCredentialSaved);

                                                            // FunctionToCallAsync is AcceptTaskAsync or
                                                            // RejectTaskAsync, so the same item goes back to the
                                                            // service with the new token.
                                                            FunctionToCallAsync(item).ConfigureAwait(false);
                                                        },
                                                        async (Exception error) =>
                                                        {
                                                            RetryCount++;
                                                            // Uses the same consecutive-failure limit as
                                                            // ReAuthenticateUser, and the two share the single
                                                            // RetryCount counter.
                                                            if (RetryCount == Convert.ToInt32(Retry.Count))
                                                            {
                                                                RetryCount = 0;
                                                                IsLoading = false;
                                                                ReportError($"Service Error: '{error.Message}'.");
                                                                LogoutCommand.Execute(null);
                                                                IsDroidNavigation = true;
                                                            }
                                                            else
                                                            {
                                                                // Each retry loads the stored credential again and
                                                                // decrypts it before trying once more.
                                                                await ReAuthenticateUserAcceptRejectTask(CurrentUserCredential, item, FunctionToCallAsync);
                                                            }
                                                        });
        }
        #endregion

        #region Navigation
        /// <summary>
        /// The navigation parameter that opens this screen.
        /// </summary>
        public class Nav
        {
            /// <summary>
            /// The task id passed to GetTaskAsync.
            /// </summary>
            public long Id { get; set; }
            /// <summary>
            /// A JSON-serialized UserCredential, deserialized in Initialize.
            /// </summary>
            public string CurrentUser { get; set; }
            /// <summary>
            /// Copied onto the loaded task as its Flag.
            /// </summary>
            public int Flag { get; set; }
        }
        #endregion
    }
}
