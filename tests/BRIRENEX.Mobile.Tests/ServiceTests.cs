/*
 * In-process tests of the core services and view models against the test HTTP server, with no
 * device involved. ResetHost creates a CoreHost and then posts the reset request so the server
 * data starts over. SignIn authenticates through IAuthenticateService and returns the credential
 * given to the success callback, and OpenTasks navigates to the main view model and waits until
 * both task lists have loaded. Services report through success and error callbacks, so tests
 * collect outcomes in locals or lists and assert after awaiting. Commands run in the background,
 * so tests poll with CoreHost.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.Services;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.DataSaver;
using BRIRENEX.Mobile.Models;
using BRIRENEX.Mobile.Services;
using MvvmCross;
using MvvmCross.Navigation;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace BRIRENEX.Mobile.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with one another.
    /// </summary>
    [Collection("app")]
    public class ServiceTests
    {
        /// <summary>
        /// The two test accounts; only the first is given earnings data.
        /// </summary>
        const string Anna = "Fabnet\\anna.rossi", Ben = "Fabnet\\ben.keller";
        /// <summary>
        /// Shared client used only to read what the server recorded.
        /// </summary>
        static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Creates the host first and then posts the reset request to the server, so every test
        /// starts from the same server data.
        /// </summary>
        static CoreHost ResetHost()
        {
            var host = new CoreHost();
            StandInServer.Post("_stub/reset");
            return host;
        }

        /// <summary>
        /// Tenant, platform and device type are fixed. An error fails the test at once, and if the
        /// success callback never runs the result is null.
        /// </summary>
        static async Task<UserCredential> SignIn(CoreHost host, string user, string password)
        {
            var credential = new UserCredential { Username = user, Password = password, Tenant = "Fabrikam", PlatformType = "Droid", DeviceType = "Phone" };
            UserCredential signedIn = null;
            Exception error = null;
            await host.Resolve<IAuthenticateService>().AuthenticateAsync(credential, c => signedIn = c, e => error = e);
            Assert.Null(error);
            return signedIn;
        }

        /// <summary>
        /// The navigation is not awaited, so the view model is taken as the last MainViewModel the
        /// host recorded. The method then waits until both lists have loaded and no load is
        /// running.
        /// </summary>
        static TaskViewModel OpenTasks(CoreHost host, UserCredential credential)
        {
            host.Resolve<IMvxNavigationService>().Navigate<MainViewModel, UserCredential>(credential);
            var tasks = host.Shown.OfType<MainViewModel>().Last().TaskView;
            CoreHost.WaitFor(() => tasks.IsNewListLoaded && tasks.IsAcceptedListLoaded && !tasks.IsLoading);
            return tasks;
        }

        /// <summary>
        /// The wrong password must add exactly one error, and the right one must open the main
        /// screen. Assert.Single at the end shows the second attempt added no further error.
        /// </summary>
        [Fact]
        public void SignInOnTheLoginScreenReportsAWrongPasswordAndOpensTheMainScreenWithTheRightOne()
        {
            var host = ResetHost();
            host.Start();
            var login = Assert.IsType<LoginViewModel>(host.Top);
            login.CurrentUserCredential.Username = Anna;
            login.CurrentUserCredential.Password = "wrong";
            login.AuthenticateCommand.Execute(null);
            CoreHost.WaitFor(() => host.Errors.Count > 0);
            Assert.Equal("Authentication Failed: Invalid Username or Password!", host.Errors.Single());

            login.CurrentUserCredential.Password = "Lingua2024";
            login.AuthenticateCommand.Execute(null);
            CoreHost.WaitFor(() => host.Top is MainViewModel);
            var main = (MainViewModel)host.Top;
            var user = main.CurrentUserCredential;
            CoreHost.WaitFor(() => main.TaskView.IsNewListLoaded && main.TaskView.IsAcceptedListLoaded);
            // The credential is saved asynchronously, so the stored token is polled until it
            // matches the signed-in one.
            CoreHost.WaitFor(() => { new CredentialSaver().RequestAsyncLoad(out var saved); return saved.Token == user.Token; });
            Assert.StartsWith("BrirenexAuthToken ", user.Token);
            Assert.Equal(1001, user.UserId);
            Assert.Equal("anna.rossi@fabrikam.example", user.Email);
            Assert.Single(host.Errors);
        }

        /// <summary>
        /// The first page holds 26 of 30 rows, sorted by project name in descending order, ignoring
        /// case. LoadCommand then fetches the rest, and sorting the ids shows the 30 rows are
        /// exactly 40101 to 40130 with none repeated.
        /// </summary>
        [Fact]
        public async Task TheNewListPagesByProjectNameAndTheAcceptedListIsNewestFirst()
        {
            var host = ResetHost();
            var tasks = OpenTasks(host, await SignIn(host, Anna, "Lingua2024"));
            Assert.Equal(26, tasks.TaskList.Count);
            Assert.Equal(30, tasks.TotalCount);
            var names = tasks.TaskList.Select(t => t.ProjectName).ToList();
            Assert.Equal(names.OrderByDescending(n => n, StringComparer.OrdinalIgnoreCase), names);
            Assert.Equal("Wide World Importers Website", names[0]);

            tasks.LoadCommand.Execute(null);
            CoreHost.WaitFor(() => tasks.TaskList.Count == 30);
            Assert.Equal(Enumerable.Range(40101, 30).Select(i => (long)i), tasks.TaskList.Select(t => t.Id).OrderBy(i => i));
            // The accepted list keeps the server's order, 40131 to 40134.
            Assert.Equal(new long[] { 40131, 40132, 40133, 40134 }, tasks.TaskAcceptedList.Select(t => t.Id));
            Assert.Equal(4, tasks.TotalAcceptCount);
        }

        /// <summary>
        /// Accepting the first row moves it to the front of the accepted list and lowers the new
        /// total from 30 to 29. Then, on the service directly, the second account takes 40121 and
        /// the first account's later attempt fails with 409.
        /// </summary>
        [Fact]
        public async Task AnAcceptedTaskMovesToTheAcceptedListAndATakenTaskIsAConflict()
        {
            var host = ResetHost();
            var anna = await SignIn(host, Anna, "Lingua2024");
            var tasks = OpenTasks(host, anna);
            var task = tasks.TaskList[0];
            tasks.AcceptCommand.Execute(task);
            CoreHost.WaitFor(() => tasks.TaskAcceptedList.Any(t => t.Id == task.Id) && tasks.TaskList.All(t => t.Id != task.Id) && !tasks.IsLoading);
            Assert.Equal(task.Id, tasks.TaskAcceptedList[0].Id);
            Assert.Equal(29, tasks.TotalCount);
            Assert.Empty(host.Errors);

            var service = host.Resolve<ITasksService>();
            var ben = await SignIn(host, Ben, "Words4Ever");
            string accepted = null;
            Exception conflict = null;
            // Each callback that should not run throws, so a wrong outcome fails the test instead
            // of passing silently.
            await service.AcceptTaskAsync(40121, ben.Token, r => accepted = r.Message, e => throw e);
            Assert.Equal("Task 40121 accepted.", accepted);
            await service.AcceptTaskAsync(40121, anna.Token, r => throw new Exception(r.Message), e => conflict = e);
            Assert.Equal("Service Information: This task has already been accepted by another user(409)", conflict?.Message);
        }

        /// <summary>
        /// Rejecting 40102 removes it from the new list and adds it to the rejected list. It is
        /// also written to the rejected file kept per subscriber, which holds that task alone with
        /// a rejection date set.
        /// </summary>
        [Fact]
        public async Task ARejectedTaskLeavesTheNewListAndIsKeptInTheRejectedFile()
        {
            var host = ResetHost();
            var anna = await SignIn(host, Anna, "Lingua2024");
            var tasks = OpenTasks(host, anna);
            var task = tasks.TaskList.First(t => t.Id == 40102);
            tasks.RejectCommand.Execute(task);
            CoreHost.WaitFor(() => tasks.TaskList.All(t => t.Id != 40102) && tasks.TaskRejectedList.Any(t => t.Id == 40102) && !tasks.IsLoading);
            Assert.Equal(29, tasks.TotalCount);
            new TaskRejectedSaver().RequestAsyncLoad(out var saved, anna.SubscriberId);
            var kept = Assert.Single(saved);
            Assert.Equal(40102, kept.Id);
            Assert.NotEqual(default, kept.RejectedDate);
            Assert.Empty(host.Errors);
        }

        /// <summary>
        /// The flag is set on the row before opening it, and the detail still shows 2, so the row's
        /// flag carries over. Empty instructions and contact are replaced by fixed texts.
        /// </summary>
        [Fact]
        public async Task TheDetailScreenLoadsTheTaskAndFillsEmptyInstructionsAndContact()
        {
            var host = ResetHost();
            var tasks = OpenTasks(host, await SignIn(host, Anna, "Lingua2024"));
            var item = tasks.TaskList.First(t => t.Id == 40127);
            item.Flag = 2;
            tasks.ShowDetailCommand.Execute(item);
            var detail = Assert.IsType<TaskDetailViewModel>(host.Top);
            CoreHost.WaitFor(() => detail.Task != null);
            Assert.Equal(40127, detail.Task.Id);
            Assert.Equal("Tailspin Toys Catalogue 2025", detail.Task.ProjectName);
            Assert.Equal(2, detail.Task.Flag);
            Assert.Equal("No instructions are available for this job", detail.Task.JobInstructions);
            Assert.Equal("No contact information is available for this job", detail.Task.JobContactFullName);
            Assert.NotNull(detail.AcceptCommand);
            Assert.NotNull(detail.RejectCommand);
            Assert.False(detail.IsLoading);
        }

        /// <summary>
        /// Ordering by an unknown field makes both list calls fail with the same message. The list
        /// of outcomes also shows each call reported exactly once.
        /// </summary>
        [Fact]
        public async Task AnOrderTheServiceRefusesIsAnErrorOfBothTaskLists()
        {
            var host = ResetHost();
            var token = (await SignIn(host, Anna, "Lingua2024")).Token;
            var service = host.Resolve<ITasksService>();
            var pager = new Pager { Top = 26, Skip = 0, OrderBy = "Colour desc" };
            var outcomes = new List<string>();
            await service.GetTaskListAsync(token, pager, r => outcomes.Add("success"), e => outcomes.Add(e.Message));
            await service.GetAcceptTaskListAsync(token, pager, r => outcomes.Add("success"), e => outcomes.Add(e.Message));
            Assert.Equal(new[] { "BadRequest(401-404)", "BadRequest(401-404)" }, outcomes);
        }

        /// <summary>
        /// The service is pointed at port 1 on the local machine, where no server listens. Exactly
        /// two entries show that each call reported one error and no success.
        /// </summary>
        [Fact]
        public async Task WithTheServiceUnreachableSignInAndTokenCheckReportAnError()
        {
            var host = ResetHost();
            var rest = new SimpleRestService(null);
            rest.Request().BaseAddress = new Uri("http://127.0.0.1:1/");
            var service = new AuthenticateService(rest);
            var errors = new List<string>();
            await service.AuthenticateAsync(new UserCredential { Username = Anna, Password = "Lingua2024", Tenant = "Fabrikam" }, c => errors.Add("success"), e => errors.Add(e.Message));
            await service.PingAsync("token", t => errors.Add("success"), e => errors.Add(e.Message));
            Assert.Equal("Authentication Failed: Network unavailable when making Authentication", errors[0]);
            Assert.StartsWith("Authentication Failed: '", errors[1]);
            Assert.Equal(2, errors.Count);
        }

        /// <summary>
        /// The view model is built through the IoC container with no user signed in. A
        /// session-expired error then opens the login and reports the connection error.
        /// </summary>
        [Fact]
        public void ASessionErrorBeforeAnyUserIsKnownOpensTheLogin()
        {
            var host = ResetHost();
            var feedback = Mvx.IoCProvider.IoCConstruct<FeedbackViewModel>();
            feedback.ReportError(ErrorMessage.SessionExpiredMessage);
            CoreHost.WaitFor(() => host.Top is LoginViewModel);
            Assert.Equal("Service Error: The connection to service failed", host.Errors.Single());
        }

        /// <summary>
        /// Row 1 of the task types opens the main screen, and Assert.Same shows it gets the same
        /// credential instance, not a copy.
        /// </summary>
        [Fact]
        public async Task ATaskTypeRowOpensTheTaskList()
        {
            var host = ResetHost();
            var anna = await SignIn(host, Anna, "Lingua2024");
            host.Resolve<IMvxNavigationService>().Navigate<TaskTypeListViewModel, UserCredential>(anna);
            var types = host.Shown.OfType<TaskTypeListViewModel>().Single();
            types.ShowTaskListCommand.Execute(types.TaskTypeList[1]);
            CoreHost.WaitFor(() => host.Top is MainViewModel);
            Assert.Same(anna, ((MainViewModel)host.Top).CurrentUserCredential);
        }

        /// <summary>
        /// The flag starts as true, the set call returns the text "true", and the next read returns
        /// false.
        /// </summary>
        [Fact]
        public async Task ThePushFlagIsReadAndSet()
        {
            var host = ResetHost();
            var token = (await SignIn(host, Anna, "Lingua2024")).Token;
            var service = host.Resolve<IAuthenticateService>();
            var flags = new List<bool>();
            string set = null;
            await service.GetUserMobilePushNotification(token, flags.Add, e => throw e);
            await service.SetUserMobilePushNotification(token, false, r => set = r, e => throw e);
            await service.GetUserMobilePushNotification(token, flags.Add, e => throw e);
            Assert.Equal(new[] { true, false }, flags);
            Assert.Equal("true", set);
        }

        /// <summary>
        /// The first account gets two earnings in USD and EUR; the second account's request fails
        /// through the error callback.
        /// </summary>
        [Fact]
        public async Task EprocDataIsGivenToAnnaAndDeniedToBen()
        {
            var host = ResetHost();
            var service = host.Resolve<IEprocService>();
            EprocDataResult data = null;
            Exception denied = null;
            await service.GetEprocDataAsync(await SignIn(host, Anna, "Lingua2024"), r => data = r, e => throw e);
            Assert.Equal("Success", data.result);
            Assert.Equal(1001, data.UserID);
            Assert.Equal(new[] { "USD", "EUR" }, data.EarningList.Select(e => e.Currency));
            Assert.Equal(1240.5, data.EarningList[0].Unpaid);
            await service.GetEprocDataAsync(await SignIn(host, Ben, "Words4Ever"), r => throw new Exception(r?.result), e => denied = e);
            Assert.Equal("Eproc access denied", denied?.Message);
        }

        /// <summary>
        /// The event starts 30 days from today at 09:00 and lasts 8 hours.
        /// </summary>
        [Fact]
        public async Task AnAvailabilityIsAddedUpdatedAndDeleted()
        {
            var host = ResetHost();
            var anna = await SignIn(host, Anna, "Lingua2024");
            var service = host.Resolve<IVDBCalendarService>();
            var messages = new List<string>();
            // Reloads the whole list for each lookup; it returns null when no event has the title
            // and throws when more than one has it.
            async Task<VendorAvailability> Find(string title)
            {
                VendorAvailabilityListResult list = null;
                await service.GetVendorAvailabilityListAsync(new UserCredential(anna), r => list = r, e => throw e);
                return list.Items.SingleOrDefault(a => a.EventTitle == title);
            }
            var start = DateTime.Today.AddDays(30).AddHours(9);
            await service.AddVendorAvailabilityListAsync(anna, new VendorAvailability { EventTitle = "Training", EventDescription = "CAT tool course", EventStart = start, EventEnd = start.AddHours(8) }, r => messages.Add(r.Message), e => throw e);
            var added = await Find("Training");
            Assert.Equal(start, added.EventStart);
            added.EventTitle = "Training day";
            await service.UpdateVendorAvailabilityListAsync(anna, added, r => messages.Add(r.Message), e => throw e);
            // The renamed event keeps its id, so the update changed that event in place and did
            // not add a new one.
            Assert.Equal(added.AvailabilityId, (await Find("Training day")).AvailabilityId);
            await service.DeleteVendorAvailabilityListAsync(anna, added.AvailabilityId, r => messages.Add(r.Message), e => throw e);
            Assert.Null(await Find("Training day"));
            Assert.Equal(new[] { "Availability is added.", "Availability is updated.", "Availability is deleted." }, messages);
        }

        /// <summary>
        /// Registration returns the id the service keeps. The server then holds exactly one
        /// registration, with the user name without its domain prefix and the AllUsers tag.
        /// </summary>
        [Fact]
        public async Task PushRegistrationReachesTheServer()
        {
            var host = ResetHost();
            var service = host.Resolve<IAzureService>();
            Exception error = null;
            string registered = null;
            await service.RegisterWithNotificationHubsAsync(Anna, "push-handle-1", "6f1c2b7e-3a4d-4e8f-9b21-5c7d8e9f0a11", "Droid", r => registered = r, e => error = e);
            Assert.Null(error);
            Assert.Equal(service.GetRegistrationId(), registered);
            var registrations = JsonDocument.Parse(await Http.GetStringAsync(new Uri(StandInServer.BaseAddress, "_stub/registrations"))).RootElement;
            var registration = Assert.Single(registrations.EnumerateArray());
            Assert.Equal(service.GetRegistrationId(), registration.GetProperty("RegistrationId").GetString());
            Assert.Equal("anna.rossi", registration.GetProperty("UserName").GetString());
            Assert.Equal("push-handle-1", registration.GetProperty("PushIdentifier").GetString());
            Assert.Equal("AllUsers", registration.GetProperty("Tag").GetString());
        }

        [Fact]
        public async Task PushRegistrationWithTheServiceUnreachableReportsOneError()
        {
            var host = ResetHost();
            var service = host.Resolve<IAzureService>();
            // Replaces the static client with one at an unreachable port, so registration must
            // fail with exactly one prefixed error.
            AzureService.MobileService = new Microsoft.WindowsAzure.MobileServices.MobileServiceClient("http://127.0.0.1:1/", "");
            var outcomes = new List<string>();
            await service.RegisterWithNotificationHubsAsync(Anna, "push-handle-1", "6f1c2b7e-3a4d-4e8f-9b21-5c7d8e9f0a11", "Droid", r => outcomes.Add(r), e => outcomes.Add(e.Message));
            Assert.StartsWith("Push Notification Failed: ", Assert.Single(outcomes));
        }

        /// <summary>
        /// The password is encrypted and saved, then the tokens expire. A refresh must sign in
        /// again once with the saved password and store the new token while keeping the password.
        /// </summary>
        [Fact]
        public async Task AnExpiredTokenIsRenewedOnceWithTheSavedPassword()
        {
            var host = ResetHost();
            var anna = await SignIn(host, Anna, "Lingua2024");
            var tasks = OpenTasks(host, anna);
            var oldToken = anna.Token;
            anna.IsSavePassword = true;
            anna.Password = Mvx.IoCProvider.IoCConstruct<LoginViewModel>().EncryptPassword("Lingua2024");
            new CredentialSaver().RequestAsyncSave(anna);
            CoreHost.WaitFor(() => { new CredentialSaver().RequestAsyncLoad(out var saved); return saved.IsSavePassword; });
            StandInServer.Post("_stub/expire-tokens");

            // Clearing the flags and lists first means the wait below passes only after a real
            // reload, not on data already there.
            tasks.IsNewListLoaded = tasks.IsAcceptedListLoaded = false;
            tasks.TaskList.Clear();
            tasks.TaskAcceptedList.Clear();
            tasks.RefreshCommand.Execute();
            CoreHost.WaitFor(() => tasks.IsNewListLoaded && tasks.IsAcceptedListLoaded && !tasks.IsLoading);
            Assert.Equal(26, tasks.TaskList.Count);
            Assert.Equal(4, tasks.TaskAcceptedList.Count);
            var newToken = tasks.CurrentUserCredential.Token;
            Assert.StartsWith("BrirenexAuthToken ", newToken);
            Assert.NotEqual(oldToken, newToken);
            UserCredential saved = null;
            // The new token is saved asynchronously, so the stored credential is polled until it
            // holds that token.
            CoreHost.WaitFor(() => { new CredentialSaver().RequestAsyncLoad(out saved); return saved.Token == newToken; });
            Assert.Equal("Lingua2024", tasks.DecryptPassword(saved.Password));
            Assert.Empty(host.Errors);
        }
    }
}
