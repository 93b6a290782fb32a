/*
 * Shows a user's vendor availability events on a calendar screen, lets the user add, update and
 * delete them through IVDBCalendarService, and works out, for each month, ranges of days to color.
 * Initialize decodes the credential passed in by navigation and starts the first load. Every
 * successful add, update or delete reloads the whole list into AvailabilityEventList instead of
 * editing it locally. When a service call fails with a "Reauthenticate" message and the password
 * is saved, the error callback hands off to a ReAuthenticateUser overload, which gets a new token
 * and runs the same operation again. Validation checks the title first and then the dates, and an
 * event is saved only when the date check leaves AvailabilityErrorMessage empty.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Helpers;
using BRIRENEX.Mobile.Services;

namespace BRIRENEX.Mobile.Core.ViewModels
{
    public class AvailabilityViewModel : BaseViewModel<AvailabilityViewModel.NavigationSettings>
    {
        public IAuthenticateService AuthenticateService { get; set; }
        public IVDBCalendarService VDBCalendarService { get; set; }
        private bool _isEventListReceived;
        private bool _isStartDateError;
        private string _availabilityErrorMessage;
        private bool _isEndDateError;
        private bool _isTitleError;
        private string _vDBUserErrorMessage;
        private bool _isVDBUserError;
        /// <summary>
        /// Built as a new collection on every RetrieveEventsForMonth call, so anything still
        /// holding the previous instance does not see the new ranges.
        /// IsDatesToColorListForMonthReceived is raised after the collection is filled. Each entry
        /// holds only the clipped start and end dates and the event's GlobalEvent value.
        /// </summary>
        public ObservableCollection<VendorAvailability> DatesToColorListForMonth;
        /// <summary>
        /// Holds the most recently built range entry from RetrieveEventsForMonth. Each entry is
        /// also added to DatesToColorListForMonth, so this field keeps only the last one.
        /// </summary>
        private VendorAvailability DatesToColor;
        private bool _isDatesToColorListForMonthReceived;
        /// <summary>
        /// Receives the re-encrypted password in the reauthentication success callbacks before it
        /// is written back to the stored credentials.
        /// </summary>
        private string _encryptedPassword;
        /// <summary>
        /// Shared by the three ReAuthenticateUser overloads for loading and saving the stored
        /// credentials. RetrieveEventList creates its own separate CredentialSaver instance.
        /// </summary>
        private readonly CredentialSaver _credentialSaver = new CredentialSaver();

        public AvailabilityViewModel(IAuthenticateService authenticateService, IVDBCalendarService vDBCalendarService, IMvxNavigationService navigationService) : base(navigationService)
        {
            AuthenticateService = authenticateService;
            VDBCalendarService = vDBCalendarService;
            // AvailabilityEventList has a private setter and no initializer, so it is null here
            // and the list is always created. The CollectionChanged hook makes each Clear and Add
            // in RetrieveEventList raise a property change for the whole list.
            if (AvailabilityEventList == null)
            {
                AvailabilityEventList = new ObservableCollection<VendorAvailability>();
                AvailabilityEventList.CollectionChanged += OnAvailabilityEventListChanged;
            }

            // The helper's credential is adopted only when the platform type is "ws". For any
            // other platform, CurrentUserCredential keeps whatever it holds until Initialize or
            // RetrieveEventList replaces it.
            if (UserCredentialHelper.CurrentUserCredential.PlatformType == "ws")
            {
                CurrentUserCredential = UserCredentialHelper.CurrentUserCredential;
            }
        }

        public override async Task Initialize()
        {
            // With no navigation parameter, nothing is loaded and no analytics event is sent.
            if (_parameter != null)
            {
                var navigationSettings = _parameter;
                // CurrentUser carries the credential as a JSON string, which is decoded here with
                // the MvvmCross JSON converter. This replaces any credential set in the
                // constructor.
                CurrentUserCredential =
                    MvvmCross.Mvx.IoCProvider.Resolve<IMvxJsonConverter>()
                        .DeserializeObject<UserCredential>(navigationSettings.CurrentUser);
                // An empty or null token skips the initial load, but the view analytics event
                // below is still tracked.
                if (!string.IsNullOrEmpty(CurrentUserCredential.Token))
                {
                    RetrieveEventList();
                }
                Analytics.TrackEvent("Availability Calendar Viewed",
                    new Dictionary<string, string>
                    {

                        {"User Name", CurrentUserCredential.Username},
                        {"Platform", CurrentUserCredential.PlatformType},
                        {"DeviceType", CurrentUserCredential.DeviceType}

                    });
            }
        }

        public ICommand RetrieveEventListCommand
        {
            get
            {
                IsLoading = true;
                return new MvxCommand<EventArgs>(async item =>
                {
                    await RetrieveEventList();
                });
            }
        }

        public ICommand AddEventCommand
        {
            get
            {
                return new MvxCommand<VendorAvailability>(item =>
                {
                    AddEventToList(item);
                });
            }
        }

        /// <summary>
        /// Only the Year and Month of the date passed to this command are used.
        /// </summary>
        public ICommand RetrieveEventsForMonthCommand
        {
            get
            {
                return new MvxCommand<DateTime>(item =>
                {
                    RetrieveEventsForMonth(item);
                });
            }
        }

        public ICommand UpdateEventCommand
        {
            get
            {
                return new MvxCommand<VendorAvailability>(item =>
                {
                    UpdateEventToList(item);
                });
            }
        }

        public ICommand DeleteEventCommand
        {
            get
            {
                // The int parameter is the AvailabilityId of the event to delete.
                return new MvxCommand<int>(item =>
                {
                    DeleteEventFromList(item);
                });
            }
        }

        public ICommand ValidateDatesCommand
        {
            get
            {
                return new MvxCommand<VendorAvailability>(item =>
                {
                    ValidateDates(item);
                });
            }
        }

        /// <summary>
        /// Runs the full title-then-dates check and saves when both pass. ValidateDatesCommand only
        /// sets the date error flags and message, and never saves.
        /// </summary>
        public ICommand ValidateSaveCommand
        {
            get
            {
                return new MvxCommand<VendorAvailability>(item =>
                {
                    ValidateTitle(item);
                });
            }
        }

        /// <summary>
        /// Title errors take priority: a blank title, or one over 500 characters, sets the message
        /// and flag and skips the date checks. Only a valid title reaches ValidateDates, which is
        /// the only path that can set AvailabilityErrorMessage to empty. For example, a
        /// 501-character title sets TitleLengthErrorMsg, so the empty check below fails and nothing
        /// is saved.
        /// </summary>
        private void ValidateTitle(VendorAvailability item)
        {
            if (string.IsNullOrWhiteSpace(item.EventTitle))
            {
                AvailabilityErrorMessage = AvailabilityErrorMsgs.MandatoryTitleErrorMsg;
                IsTitleError = true;
            }
            else if (item.EventTitle.Length > 500)
            {
                AvailabilityErrorMessage = AvailabilityErrorMsgs.TitleLengthErrorMsg;
                IsTitleError = true;
            }
            else
            {
                IsTitleError = false;
                ValidateDates(item);
            }

            // A title error leaves a non-empty message, so this check is true only when the title
            // passed and ValidateDates found no date problem.
            if (AvailabilityErrorMessage == string.Empty)
            {
                SaveEvent(item);
            }
        }

        /// <summary>
        /// The checks run in order, and the first one that fails sets the message and the flag for
        /// the field at fault. Both flags are cleared first so an earlier error does not linger.
        /// The start may fall anywhere from midnight today up to one year ahead. The end may not
        /// come before the start, and may not be more than one year after today's date. For
        /// example, a start of today at 09:00 with an end of tomorrow passes every check and clears
        /// the message.
        /// </summary>
        private void ValidateDates(VendorAvailability item)
        {
            IsStartDateError = false;
            IsEndDateError = false;

            // Today's date is compared at midnight, so a start at any time earlier today still
            // passes.
            if (DateTime.Compare(item.EventStart, DateTime.Today.Date) < 0)
            {
                AvailabilityErrorMessage = AvailabilityErrorMsgs.StartDateErrorMsg;
                IsStartDateError = true;
            }
            else if (DateTime.Compare(item.EventStart, DateTime.Today.AddYears(1)) > 0)
            {
                AvailabilityErrorMessage = AvailabilityErrorMsgs.StartDateYearErrorMsg;
                IsStartDateError = true;
                IsEndDateError = false;
            }
            else if (DateTime.Compare(item.EventStart, item.EventEnd) > 0)
            {
                AvailabilityErrorMessage = AvailabilityErrorMsgs.EndDateErrorMsg;
                IsEndDateError = true;
            }
            else if (DateTime.Compare(item.EventEnd, DateTime.Today.Date.AddYears(1)) > 0)
            {
                AvailabilityErrorMessage = AvailabilityErrorMsgs.EndDateYearErrorMsg;
                IsStartDateError = false;
                IsEndDateError = true;
            }
            else if (DateTime.Compare(item.EventEnd, DateTime.Today.Date) < 0)
            {
                AvailabilityErrorMessage = AvailabilityErrorMsgs.EndDatePassedErrorMsg;
                IsEndDateError = true;
            }
            else
            {
                // ValidateTitle treats this empty string as the signal that the event may be
                // saved.
                AvailabilityErrorMessage = string.Empty;
            }
        }

        /// <summary>
        /// An AvailabilityId of -1 marks an event not yet stored, so it goes to AddEventToList; any
        /// other id goes to UpdateEventToList. The routing depends only on the id, and events whose
        /// start equals their end follow the same rule.
        /// </summary>
        private void SaveEvent(VendorAvailability item)
        {
            if (DateTime.Compare(item.EventStart, item.EventEnd) != 0)
            {
                if (item.AvailabilityId != -1)
                {
                    UpdateEventToList(item);
                }
                else
                {
                    AddEventToList(item);
                }
            }
            else
            {
                if (item.AvailabilityId != -1)
                {
                    UpdateEventToList(item);
                }
                else
                {
                    AddEventToList(item);
                }
            }
        }

        /// <summary>
        /// Set to true by the list-load success callback after the collection is refilled; nothing
        /// in this class sets it back to false.
        /// </summary>
        public bool IsEventListReceived
        {
            get => _isEventListReceived;
            set
            {
                _isEventListReceived = value;
                RaisePropertyChanged(() => IsEventListReceived);
            }
        }

        /// <summary>
        /// Set only for the access-denied and user-not-exist service errors, together with
        /// IsVDBUserError, instead of going through ReportError.
        /// </summary>
        public string VDBUserErrorMessage
        {
            get => _vDBUserErrorMessage;
            set
            {
                _vDBUserErrorMessage = value;
                RaisePropertyChanged(() => VDBUserErrorMessage);
            }
        }

        public string AvailabilityErrorMessage
        {
            get => _availabilityErrorMessage;
            set
            {
                _availabilityErrorMessage = value;
                RaisePropertyChanged(() => AvailabilityErrorMessage);
            }
        }

        public bool IsStartDateError
        {
            get => _isStartDateError;
            set
            {
                _isStartDateError = value;
                RaisePropertyChanged(() => IsStartDateError);
            }
        }

        public bool IsEndDateError
        {
            get => _isEndDateError;
            set
            {
                _isEndDateError = value;
                RaisePropertyChanged(() => IsEndDateError);
            }
        }

        public bool IsTitleError
        {
            get => _isTitleError;
            set
            {
                _isTitleError = value;
                RaisePropertyChanged(() => IsTitleError);
            }
        }

        /// <summary>
        /// Raised at the end of every RetrieveEventsForMonth call, even when no ranges were found;
        /// it is never reset to false here.
        /// </summary>
        public bool IsDatesToColorListForMonthReceived
        {
            get => _isDatesToColorListForMonthReceived;
            set
            {
                _isDatesToColorListForMonthReceived = value;
                RaisePropertyChanged(() => IsDatesToColorListForMonthReceived);
            }
        }

        public bool IsVDBUserError
        {
            get => _isVDBUserError;
            set
            {
                _isVDBUserError = value;
                RaisePropertyChanged(() => IsVDBUserError);
            }
        }

        /// <summary>
        /// Raises a change for the list property on every add, remove or clear, so bindings to
        /// AvailabilityEventList itself refresh as well.
        /// </summary>
        private void OnAvailabilityEventListChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => AvailabilityEventList);
        }

        /// <summary>
        /// Loads the stored credentials, replaces CurrentUserCredential with them, then fetches the
        /// full event list. The list is refreshed in place by clearing it and adding back every
        /// returned item. The add, update and delete success callbacks call this to refresh, and it
        /// is also the operation retried after reauthentication.
        /// </summary>
        async Task RetrieveEventList()
        {
            var credentialSaver = new CredentialSaver();
            // CurrentUserCredential now comes from storage, so it reflects the token that
            // ReAuthenticateUser writes there after a successful sign-in.
            credentialSaver.RequestAsyncLoad(out var credentials);
            CurrentUserCredential = credentials;

            if (!IsLoading)
            {
                IsLoading = true;
            }
            await VDBCalendarService.GetVendorAvailabilityListAsync(CurrentUserCredential,
                result =>
                {
                    // Because the list is cleared before items are added, an empty result leaves
                    // an empty calendar. Each Add raises a change through
                    // OnAvailabilityEventListChanged.
                    AvailabilityEventList.Clear();

                    foreach (var rec in result.Items)
                    {
                        AvailabilityEventList.Add(rec);
                    }
                    // Clearing IsLoading here also ends the loading started by add, update or
                    // delete, since those leave it set on success.
                    IsLoading = false;

                    IsEventListReceived = true;
                },
                error =>
                {
                    // A "Reauthenticate" message is retried only if the user chose to save the
                    // password, because ReAuthenticateUser signs in again with the stored
                    // password. Otherwise it is shown as an expired session.
                    if (error.Message == "Reauthenticate"
                        && CurrentUserCredential.IsSavePassword)
                    {
                        ReAuthenticateUser(RetrieveEventList);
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
                            // These two messages go to the VDB user error properties; any other
                            // message is passed to ReportError unchanged.
                            if (error.Message == ErrorMessage.VDBAccessDeniedMessage ||
                            error.Message == ErrorMessage.VDBUserNotExistMessage)
                            {
                                VDBUserErrorMessage = error.Message;
                                IsVDBUserError = true;
                            }
                            else
                            {
                                ReportError(error.Message);
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Stamps the event with the current username and sends it. Success is judged by whether
        /// the returned message contains VDBInsertMessage, not by the success callback alone. On
        /// success the list is reloaded and an insert analytics event is tracked; any other message
        /// is reported and loading stops.
        /// </summary>
        async Task AddEventToList(VendorAvailability item)
        {
            item.UserName = CurrentUserCredential.Username;
            IsLoading = true;
            await VDBCalendarService.AddVendorAvailabilityListAsync(CurrentUserCredential, item,
                result =>
                {

                    if (result.Message.Contains(ErrorMessage.VDBInsertMessage))
                    {
                        // IsLoading stays true here and is cleared when the reload's success or
                        // error callback runs.
                        RetrieveEventList().ConfigureAwait(true);
                        Analytics.TrackEvent("Insert Availability",
                            new Dictionary<string, string>
                            {
                                {"Event Name", item.EventTitle},
                                {"User Name", CurrentUserCredential.Username},
                                {"Platform", CurrentUserCredential.PlatformType},
                                {"DeviceType", CurrentUserCredential.DeviceType}
                            });
                    }
                    else
                    {
                        ReportError(result.Message);
                        IsLoading = false;
                    }
                },
                error =>
                {
                    if (error.Message == "Reauthenticate"
                        && CurrentUserCredential.IsSavePassword)
                    {
                        // Runs this same add again, with the same item, once a new token is
                        // obtained.
                        ReAuthenticateUser(AddEventToList, item);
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
                            if (error.Message == ErrorMessage.VDBAccessDeniedMessage ||
                           error.Message == ErrorMessage.VDBUserNotExistMessage)
                            {
                                VDBUserErrorMessage = error.Message;
                                IsVDBUserError = true;
                            }
                            else
                            {
                                ReportError(error.Message);
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Follows the same flow as AddEventToList, but checks for VDBUpdateMessage and tracks an
        /// update event. The item's AvailabilityId identifies which stored event changes.
        /// </summary>
        async Task UpdateEventToList(VendorAvailability item)
        {
            item.UserName = CurrentUserCredential.Username;
            IsLoading = true;
            await VDBCalendarService.UpdateVendorAvailabilityListAsync(CurrentUserCredential, item,
                result =>
                {
                    if (result.Message.Contains(ErrorMessage.VDBUpdateMessage))
                    {
                        RetrieveEventList().ConfigureAwait(true);
                        Analytics.TrackEvent("Update Availability",
                            new Dictionary<string, string>
                            {
                                {"Event Name", item.EventTitle},
                                {"User Name", CurrentUserCredential.Username},
                                {"Platform", CurrentUserCredential.PlatformType},
                                {"DeviceType", CurrentUserCredential.DeviceType}
                            });
                    }
                    else
                    {

                        ReportError(result.Message);
                        IsLoading = false;
                    }
                },
                error =>
                {
                    // Loading is cleared before the branch, so during a reauthentication retry
                    // IsLoading is false until the retried update sets it again.
                    IsLoading = false;
                    if (error.Message == "Reauthenticate"
                        && CurrentUserCredential.IsSavePassword)
                    {
                        ReAuthenticateUser(UpdateEventToList, item);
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
                            if (error.Message == ErrorMessage.VDBAccessDeniedMessage ||
                            error.Message == ErrorMessage.VDBUserNotExistMessage)
                            {
                                VDBUserErrorMessage = error.Message;
                                IsVDBUserError = true;
                            }
                            else
                            {
                                ReportError(error.Message);
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Deletes by id alone, without stamping a username. Success requires the returned message
        /// to contain VDBDeleteMessage, after which the list reloads and a delete analytics event
        /// is tracked without an event name.
        /// </summary>
        async Task DeleteEventFromList(int availabilityId)
        {
            IsLoading = true;
            await VDBCalendarService.DeleteVendorAvailabilityListAsync(CurrentUserCredential, availabilityId,
                result =>
                {
                    if (result.Message.Contains(ErrorMessage.VDBDeleteMessage))
                    {
                        RetrieveEventList().ConfigureAwait(true);
                        Analytics.TrackEvent("Delete Availability",
                            new Dictionary<string, string>
                            {
                                {"User Name", CurrentUserCredential.Username},
                                {"Platform", CurrentUserCredential.PlatformType},
                                {"DeviceType", CurrentUserCredential.DeviceType}
                            });
                    }
                    else
                    {
                        ReportError(result.Message);
                        IsLoading = false;
                    }
                },
                error =>
                {
                    if (error.Message == "Reauthenticate"
                        && CurrentUserCredential.IsSavePassword)
                    {
                        // The int overload of ReAuthenticateUser carries the id so the same delete
                        // runs again.
                        ReAuthenticateUser(DeleteEventFromList, availabilityId);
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
                            if (error.Message == ErrorMessage.VDBAccessDeniedMessage ||
                            error.Message == ErrorMessage.VDBUserNotExistMessage)
                            {
                                VDBUserErrorMessage = error.Message;
                                IsVDBUserError = true;
                            }
                            else
                            {
                                ReportError(error.Message);
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// For the month containing item, builds one clipped date range per qualifying event so the
        /// calendar can color those days. Only the Year and Month of item matter. The ranges use
        /// date parts only and keep each event's GlobalEvent. Events are sorted first by whether
        /// they start and end in the same year, then by where the viewed month falls relative to
        /// their start and end.
        /// </summary>
        void RetrieveEventsForMonth(DateTime item)
        {
            DatesToColorListForMonth = new ObservableCollection<VendorAvailability>();
            //Considering All Days and All Time cases
            for (int count = 0; count < AvailabilityEventList.Count; count++)
            {
                // Keeps events that have not started yet (today at or before both start and end)
                // and events in progress (today after the start and before the end). An event
                // whose end is earlier than midnight today is dropped, so days in the past are
                // never colored. Example: an event from day 10 to day 20 of month 3, checked on
                // day 15 of month 3, passes the second clause.
                if ((DateTime.Compare(DateTime.Today, AvailabilityEventList[count].EventStart) <= 0 &&
                    DateTime.Compare(DateTime.Today, AvailabilityEventList[count].EventEnd) <= 0) ||
                    (DateTime.Compare(DateTime.Today, AvailabilityEventList[count].EventStart) > 0
                    && DateTime.Compare(DateTime.Today, AvailabilityEventList[count].EventEnd) < 0))
                {
                    //Case-1: If the event is in the same year
                    if (AvailabilityEventList[count].EventStart.Year == AvailabilityEventList[count].EventEnd.Year)
                    {
                        //Case-1-A: If the event started and end in the same month
                        if (AvailabilityEventList[count].EventStart.Month == item.Month && AvailabilityEventList[count].EventStart.Year == item.Year && AvailabilityEventList[count].EventEnd.Month == item.Month)
                        {

                            // Case 1-A keeps the event's own start and end dates.
                            DatesToColor = new VendorAvailability()
                            { EventStart = AvailabilityEventList[count].EventStart.Date, EventEnd = AvailabilityEventList[count].EventEnd.Date, GlobalEvent = AvailabilityEventList[count].GlobalEvent };
                            DatesToColorListForMonth.Add(DatesToColor);
                        }
                        //Case-1-B: If the event started in the previous month and end in this month
                        else if (AvailabilityEventList[count].EventEnd.Month == item.Month && AvailabilityEventList[count].EventEnd.Year == item.Year)
                        {

                            // Example: an event from day 20 of month 3 to day 5 of month 4, viewed
                            // for month 4 of the same year, fails 1-A because it starts in month
                            // 3, so it becomes day 1 to day 5 of month 4.
                            DatesToColor = new VendorAvailability()
                            { EventStart = new DateTime(item.Year, item.Month, 1), EventEnd = AvailabilityEventList[count].EventEnd.Date, GlobalEvent = AvailabilityEventList[count].GlobalEvent };
                            DatesToColorListForMonth.Add(DatesToColor);
                        }
                        //Case-1-C: If the event starts in this month or covers the whole month and ends in a later month
                        else if (AvailabilityEventList[count].EventEnd.Month > item.Month && AvailabilityEventList[count].EventStart.Month <= item.Month && AvailabilityEventList[count].EventEnd.Year == item.Year)
                        {
                            // Example: an event from day 10 of month 4 to day 15 of month 6.
                            // Viewed for month 4, it becomes day 10 to the last day of month 4.
                            // Viewed for month 5, it covers all of month 5, from day 1 to day 31.
                            if (AvailabilityEventList[count].EventStart.Month == item.Month)
                            {

                                DatesToColor = new VendorAvailability()
                                { EventStart = AvailabilityEventList[count].EventStart.Date, EventEnd = new DateTime(item.Year, item.Month, DateTime.DaysInMonth(item.Year, item.Month)), GlobalEvent = AvailabilityEventList[count].GlobalEvent };
                                DatesToColorListForMonth.Add(DatesToColor);
                            }
                            else if (AvailabilityEventList[count].EventStart.Month < item.Month)
                            {
                                DatesToColor = new VendorAvailability()
                                { EventStart = new DateTime(item.Year, item.Month, 1), EventEnd = new DateTime(item.Year, item.Month, DateTime.DaysInMonth(item.Year, item.Month)), GlobalEvent = AvailabilityEventList[count].GlobalEvent };
                                DatesToColorListForMonth.Add(DatesToColor);
                            }

                        }
                    }
                    //Case-2: If the event overlaps two years
                    else if (AvailabilityEventList[count].EventStart.Year < AvailabilityEventList[count].EventEnd.Year)
                    {
                        //Case-2-A: If the event started and will end in the coming year
                        if ((AvailabilityEventList[count].EventStart.Month == item.Month) && (AvailabilityEventList[count].EventStart.Year == item.Year))
                        {
                            if (AvailabilityEventList[count].EventEnd.Year > item.Year)
                            {
                                // Case 2-A clips from the event's start date to the last day of
                                // the viewed month, because the event runs on into a later year.
                                for (int day = AvailabilityEventList[count].EventStart.Date.Day; day <= DateTime.DaysInMonth(item.Year, item.Month); day++)
                                {
                                    DatesToColor = new VendorAvailability()
                                    { EventStart = AvailabilityEventList[count].EventStart.Date, EventEnd = new DateTime(item.Year, item.Month, DateTime.DaysInMonth(item.Year, item.Month)), GlobalEvent = AvailabilityEventList[count].GlobalEvent };
                                    DatesToColorListForMonth.Add(DatesToColor);
                                }

                            }
                        }
                        //Case-2-B: If the event started in an earlier month of this year and will end in a coming year
                        else if ((AvailabilityEventList[count].EventStart.Year == item.Year) && (AvailabilityEventList[count].EventStart.Month < item.Month) && (AvailabilityEventList[count].EventEnd.Year > item.Year))
                        {

                            // The event began in an earlier month of the viewed year and ends in a
                            // later year, so the whole viewed month is covered.
                            DatesToColor = new VendorAvailability()
                            { EventStart = new DateTime(item.Year, item.Month, 1), EventEnd = new DateTime(item.Year, item.Month, DateTime.DaysInMonth(item.Year, item.Month)), GlobalEvent = AvailabilityEventList[count].GlobalEvent };
                            DatesToColorListForMonth.Add(DatesToColor);

                        }
                        //Case-2-C: If the event started in a previous year and will end in a coming year
                        else if (AvailabilityEventList[count].EventEnd.Year > item.Year && AvailabilityEventList[count].EventStart.Year < item.Year)
                        {

                            // Example: an event from month 11 of year Y to month 2 of year Y+2,
                            // viewed for month 5 of year Y+1, misses 2-A and 2-B, matches here,
                            // and gets day 1 to the last day of month 5.
                            DatesToColor = new VendorAvailability()
                            { EventStart = new DateTime(item.Year, item.Month, 1), EventEnd = new DateTime(item.Year, item.Month, DateTime.DaysInMonth(item.Year, item.Month)), GlobalEvent = AvailabilityEventList[count].GlobalEvent };
                            DatesToColorListForMonth.Add(DatesToColor);

                        }
                        else if (AvailabilityEventList[count].EventEnd.Month > item.Month && AvailabilityEventList[count].EventEnd.Year == item.Year && AvailabilityEventList[count].EventStart.Year < item.Year)
                        {

                            // The event began in an earlier year and ends in a later month of the
                            // viewed year, so the whole viewed month is covered.
                            DatesToColor = new VendorAvailability()
                            { EventStart = new DateTime(item.Year, item.Month, 1), EventEnd = new DateTime(item.Year, item.Month, DateTime.DaysInMonth(item.Year, item.Month)), GlobalEvent = AvailabilityEventList[count].GlobalEvent };
                            DatesToColorListForMonth.Add(DatesToColor);

                        }
                        else if (AvailabilityEventList[count].EventEnd.Month == item.Month && AvailabilityEventList[count].EventEnd.Year == item.Year && AvailabilityEventList[count].EventStart.Year < item.Year)
                        {

                            // Example: an event starting in month 12 of year Y and ending on day 8
                            // of month 1 of year Y+1, viewed for month 1 of Y+1, falls through
                            // every earlier branch and gets day 1 to day 8.
                            DatesToColor = new VendorAvailability()
                            { EventStart = new DateTime(item.Year, item.Month, 1), EventEnd = AvailabilityEventList[count].EventEnd.Date, GlobalEvent = AvailabilityEventList[count].GlobalEvent };
                            DatesToColorListForMonth.Add(DatesToColor);
                        }
                    }
                }
            }
            // Raised whether or not any range was added.
            IsDatesToColorListForMonthReceived = true;
        }

        /// <summary>
        /// Loads the stored credentials, decrypts the password for the sign-in call, and
        /// authenticates. On success, the new token goes into both CurrentUserCredential and the
        /// stored record, the password is re-encrypted before saving so storage keeps the encrypted
        /// form, and the original operation runs again. On failure, it counts the attempt and calls
        /// itself again until RetryCount equals the limit, then reports the error and logs out. If
        /// the limit were 3, the first two failures would retry and the third would reset the count
        /// and log out.
        /// </summary>
        private async Task ReAuthenticateUser(Func<Task> FunctionToCallAsync)
        {
            _credentialSaver.RequestAsyncLoad(out var userCredentialSaved);
            if (userCredentialSaved.Password != null)
            {
                userCredentialSaved.Password = DecryptPassword(userCredentialSaved.Password);
            }

            await AuthenticateService.AuthenticateAsync(userCredentialSaved, (result) =>
            {
                // Resetting on success gives a later session expiry the full number of attempts
                // again.
                RetryCount = 0;

                CurrentUserCredential.Token = result.Token;

                userCredentialSaved.Token = result.Token;
                _encryptedPassword = EncryptPassword(userCredentialSaved.Password);
                userCredentialSaved.Password = _encryptedPassword;
                // The new token has to reach storage because RetrieveEventList reloads
                // CurrentUserCredential from there.
                _credentialSaver.RequestAsyncSave(userCredentialSaved);
                FunctionToCallAsync.Invoke().ConfigureAwait(false);
            }, (error) =>
            {
                RetryCount++;

                // The check uses equality, so the count must start below the limit; it is reset to
                // zero both on success and when the limit is reached.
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
                    ReAuthenticateUser(FunctionToCallAsync);
                }
            });
        }

        /// <summary>
        /// Same flow as the parameterless overload, but carries the event id through every retry so
        /// DeleteEventFromList runs again for that id.
        /// </summary>
        private async Task ReAuthenticateUser(Func<int, Task> FunctionToCallAsync, int availabilityId)
        {
            _credentialSaver.RequestAsyncLoad(out var userCredentialSaved);
            if (userCredentialSaved.Password != null)
            {

                userCredentialSaved.Password = DecryptPassword(userCredentialSaved.Password);
            }

            await AuthenticateService.AuthenticateAsync(userCredentialSaved, (result) =>
            {
                RetryCount = 0;

                CurrentUserCredential.Token = result.Token;

                userCredentialSaved.Token = result.Token;
                _encryptedPassword = EncryptPassword(userCredentialSaved.Password);
                userCredentialSaved.Password = _encryptedPassword;
                _credentialSaver.RequestAsyncSave(userCredentialSaved);
                FunctionToCallAsync.Invoke(availabilityId).ConfigureAwait(false);
            }, (error) =>
            {
                RetryCount++;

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
                    ReAuthenticateUser(FunctionToCallAsync, availabilityId);
                }
            });
        }

        /// <summary>
        /// Same flow again, but carries the event item through every retry so AddEventToList or
        /// UpdateEventToList runs again with it.
        /// </summary>
        private async Task ReAuthenticateUser(Func<VendorAvailability, Task> FunctionToCallAsync, VendorAvailability item)
        {
            _credentialSaver.RequestAsyncLoad(out var userCredentialSaved);
            if (userCredentialSaved.Password != null)
            {

                userCredentialSaved.Password = DecryptPassword(userCredentialSaved.Password);
            }

            await AuthenticateService.AuthenticateAsync(userCredentialSaved, (result) =>
            {
                RetryCount = 0;

                CurrentUserCredential.Token = result.Token;

                userCredentialSaved.Token = result.Token;
                _encryptedPassword = EncryptPassword(userCredentialSaved.Password);
                userCredentialSaved.Password = _encryptedPassword;
                _credentialSaver.RequestAsyncSave(userCredentialSaved);
                FunctionToCallAsync.Invoke(item).ConfigureAwait(false);
            }, (error) =>
            {
                RetryCount++;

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
                    ReAuthenticateUser(FunctionToCallAsync, item);
                }
            });
        }

        /// <summary>
        /// Event list bound to the calendar. Only RetrieveEventList fills it, so
        /// RetrieveEventsForMonth sees only the events from the most recently completed load.
        /// </summary>
        public ObservableCollection<VendorAvailability> AvailabilityEventList { get; private set; }

        /// <summary>
        /// Navigation payload that carries the user's credential serialized as a JSON string, which
        /// Initialize decodes.
        /// </summary>
        public class NavigationSettings
        {
            public string CurrentUser { get; set; }
        }
    }
}
