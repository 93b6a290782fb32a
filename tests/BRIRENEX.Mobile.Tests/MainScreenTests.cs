/*
 * End-to-end tests that drive the app with text commands (tap, swipe, type, page, menu and others)
 * and check the screen dump printed after each command. SignedIn puts the sign-in commands in
 * front, runs everything in one Run call, splits the output with Screens and drops the screens up
 * to sign-in. As a result, index 0 is the screen just after signing in and index n is the screen
 * after the n-th command the test passed. Some tests set _options before running to change the
 * device, such as tablet layout or locale. Later Run calls in the same test start from what the
 * earlier run left behind, such as a kept sign-in, a rejected task or added events.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BRIRENEX.Mobile.Tests
{
    /// <summary>The jobs of the main screen and the screens it opens, driven on the device as a user does.</summary>
    public partial class DeviceTests
    {
        /// <summary>
        /// These are the sign-in commands put in front of every SignedIn run, and their count is
        /// also how many screens SignedIn skips.
        /// </summary>
        private static readonly string[] SignInAsAnna = { SignIn, "type txtPassword Lingua2024", "tap btnSignIn" };

        /// <summary>Signs in as Anna, runs the commands and returns the screen printed after each; [0] is the screen after signing in.</summary>
        private string[] SignedIn(params string[] commands) => Screens(Run(SignInAsAnna.Concat(commands).ToArray())).Skip(SignInAsAnna.Length).ToArray();

        /// <summary>The screens a run printed: [0] at the start, then one after each command.</summary>
        private static string[] Screens(string output) => output.Split("> \n");

        /// <summary>
        /// This is the dump header of the New tab list, made of control type and id; the tests
        /// append the item count it printed.
        /// </summary>
        private const string NewList = "MvxSwipeListView#listView_frontview";

        [Fact]
        public void TheNewTabReloadsWhenPulledAndLoadsTheNextPageAtItsEnd()
        {
            // [0] is the first page of 26 rows, [1] shows that scrolling to the end loaded up to
            // 30, and [2] shows that the pull refresh went back to the first page of 26.
            var screens = SignedIn("scroll listView_frontview", "refresh refresher");
            Assert.Contains(NewList + " 26 items", screens[0]);
            Assert.Contains(NewList + " 30 items", screens[1]);
            Assert.Contains(NewList + " 26 items", screens[2]);
        }

        [Fact]
        public void SwipingARowRightAcceptsItAndPutsItFirstInTheAcceptedTab()
        {
            // [1] is after the right swipe and already shows the accept toast, [2] is after
            // confirming and [3] is after moving to the accepted tab.
            var screens = SignedIn("swipe listView_frontview 0 right", "button positive", "page 1");
            Assert.Contains("[toast] Accepting task WWI Web - Release notes (it-IT)", screens[1]);
            // The closing quote makes this match only a row's text, not the toast line, which ends
            // without a quote.
            Assert.DoesNotContain("WWI Web - Release notes (it-IT)\"", screens[2]);
            Assert.Contains("MvxListView#accetedTaskList 5 items\n        MvxListItemView\n          ImageView image=@drawable/greenstriponlist\n          TextView \"Effort words  >  WWI Web - Release notes (it-IT)\"", screens[3]);
            // Checks that the accepted row shows the word counts and a date of four-digit year,
            // three-letter month and two-digit day, whatever day the test runs.
            Assert.Matches("TextView \"320/236\"\n          TextView \"\\d{4} [A-Z][a-z]{2} \\d\\d\"", screens[3]);
        }

        [Fact]
        public void ATasksDetailShowsItsTabsAndAcceptsIt()
        {
            // [1] to [3] are the three detail tabs of row 3, [4] follows tapping accept, [5] the
            // confirmation, [6] the accepted tab after returning and [7] the detail reopened from
            // the first accepted row.
            var screens = SignedIn("item listView_frontview 3", "page 1", "page 2", "tap acceptButton", "button positive", "page 1", "item accetedTaskList 0");
            Assert.Contains("TextView#txtDetailsTitle \"TT Catalogue - Landing page (de-DE)\"", screens[1]);
            Assert.Contains("TextView#detail_Address \"Tailspin Toys Catalogue 2025\"\n    TextView \"en-US ► de-DE\"", screens[1]);
            Assert.Contains("TextView \"780/702\"", screens[1]);
            // Only the format of the start date is checked, because its value depends on when the
            // test runs.
            Assert.Matches("TextView \"Start\"\n      TextView \"\\d\\d/\\d\\d/\\d{4} ", screens[1]);
            Assert.Contains("TextView#txtDateLeft \"11\"", screens[1]);
            Assert.Contains("BindableWebview#DiscriptionWebview \"Run QA in the CTE editor.\"", screens[2]);
            Assert.Contains("TextView \"Job contact\"\n    TextView \"No contact information is available for this job\"", screens[3]);
            Assert.Contains("[MainView]", screens[4]);
            Assert.Contains("MvxListView#accetedTaskList 5 items", screens[6]);
            Assert.Contains("TextView \"Effort words  >  TT Catalogue - Landing page (de-DE)\"", screens[6]);
            Assert.Contains("[TaskDetailView]", screens[7]);
            Assert.Contains("TextView#txtDetailsTitle \"TT Catalogue - Landing page (de-DE)\"", screens[7]);
        }

        [Fact]
        public void WithoutANamedActionBarTitleTheTasksAndTheDetailsTabsStillWork()
        {
            // The run starts with this option, so the screens below are reached without a named
            // action bar title.
            _options = "--no-title-id";
            var screens = SignedIn("item listView_frontview 3", "page 1", "back");
            Assert.Contains(NewList + " 26 items", screens[0]);
            Assert.Contains("BindableWebview#DiscriptionWebview \"Run QA in the CTE editor.\"", screens[2]);
            Assert.Contains(NewList + " 26 items", screens[3]);
            // All screens are joined so a crash marker on any of them fails the test.
            Assert.DoesNotContain("[crash]", string.Join("", screens));
        }

        [Fact]
        public void ARejectQuestionClosedWithBackDoesNotComeBackOnTheNextDetail()
        {
            // [2] shows the reject question, [3] closes it with back, [4] returns home and [5]
            // opens a different row, where no dialog may reappear.
            var screens = SignedIn("item listView_frontview 3", "tap rejectButton", "back", "menu home", "item listView_frontview 2");
            Assert.Contains("[dialog] Reject Task", screens[2]);
            Assert.Contains("[TaskDetailView]", screens[5]);
            Assert.DoesNotContain("[dialog]", screens[5]);
        }

        [Fact]
        public void RejectingARowAsksFirstAndKeepsItInTheRejectedTab()
        {
            const string task = "TextView \"WWI Web - Release notes (it-IT)\"";
            // The first left swipe is answered with the positive button, which is labelled "No",
            // so the row stays. The second swipe is answered with the negative button, which
            // rejects the row. [5] is the rejected tab.
            var screens = SignedIn("swipe listView_frontview 0 left", "button positive", "swipe listView_frontview 0 left", "button negative", "page 2");
            Assert.Contains("[dialog] Reject Task", screens[1]);
            Assert.Contains("[positive] No", screens[1]);
            Assert.Contains(task, screens[2]);
            Assert.Contains("[toast] Rejecting task WWI Web - Release notes (it-IT)", screens[4]);
            Assert.DoesNotContain(task, screens[4]);
            Assert.Contains("MvxListView#listviewreject 1 items", screens[5]);
            Assert.Contains(task, screens[5]);
            // A fresh run that starts on the rejected tab still lists the task, so the rejection
            // outlasts the app run.
            Assert.Contains(task, Screens(Run("page 2"))[1]);
        }

        [Fact]
        public void AccountShowsTheUserAndTheirEarningsAndSignsOut()
        {
            // The currency and unpaid amount, with the indentation the dump uses for an earnings
            // row.
            const string unpaid = "TextView \"USD\"\n            TextView \"1240.5\"";
            // [1] is the account screen of the first account and [2] follows tapping the next
            // button of the earnings panel.
            var screens = SignedIn("menu itemAccount", "tap btn_eproc_nextfirst");
            Assert.Contains("TextView#active \"Fabnet\\anna.rossi\"", screens[1]);
            Assert.Contains("menu: action_availability \"Availability\", action_settings \"Settings\"", screens[1]);
            Assert.Contains(unpaid, screens[1]);
            Assert.Contains("TextView#active_info \"The total amount of all invoices that have been approved but not yet paid to the translator\"", screens[2]);
            // A new run shows the first account's earnings again, signs out and then signs in as
            // the second account.
            var again = Screens(Run("menu itemAccount", "tap ButtonSignOut",
                                    "type txtUsername Fabnet\\ben.keller", "type txtPassword Words4Ever", "tap btnSignIn"));
            Assert.Contains(unpaid, again[1]);
            Assert.Contains("[LoginView]", again[2]);
            // In this run the second account is still signed in: its account screen has no
            // availability menu item and no earnings panel, and signing out shows the login.
            var ben = Screens(Run("menu itemAccount", "tap ButtonSignOut"));
            Assert.Contains("TextView#active \"Fabnet\\ben.keller\"", ben[1]);
            Assert.Contains("menu: action_settings \"Settings\"", ben[1]);
            Assert.DoesNotContain("EprocPanel", ben[1]);
            Assert.Contains("[LoginView]", ben[2]);
            // After the sign-out above, a run with no commands starts on the login screen.
            Assert.Contains("[LoginView]", Screens(Run())[0]);
        }

        [Fact]
        public void SettingsSendThePushChoiceToTheServiceAndOpenHelp()
        {
            // Opening feedback from settings and going back must not leave a busy marker on the
            // settings screen.
            Assert.DoesNotContain("[busy]", SignedIn("menu itemAccount", "menu action_settings", "tap TxtSendFeedback", "back")[4]);
            // [2] is the push switch as settings open, [3] follows the tap, [4] goes back and [5]
            // reopens settings to show the switch kept its new state. [6] follows the help link.
            var screens = SignedIn("menu itemAccount", "menu action_settings", "tap togglebutton", "back", "menu action_settings", "tap TxtNavigateToHelp");
            Assert.Contains("Switch#togglebutton \"\" [x]", screens[2]);
            Assert.Contains("Switch#togglebutton \"\" [ ]", screens[5]);
            Assert.Contains("[browser] https://help.example/AndroidInstructionManual.html", screens[6]);
        }

        [Fact]
        public void AvailabilityShowsTheEventsAndAddsEditsAndDeletesOne()
        {
            // The new event is added after the four existing ones, so it is opened as row 4. [9]
            // is after the first save, [12] after the rename, [14] is the delete warning, [15] is
            // after confirming it and [22] is after saving an end date before the start date.
            var screens = SignedIn("menu itemAccount", "menu action_availability",
                                   "menu action_add", "type ed_title Course", "tap popup_start_calendar", "date 2027-01-10", "tap popup_end_calendar", "date 2027-01-12", "tap bt_save",
                                   "item listView1 4", "type ed_title Course B", "tap bt_save", "item listView1 4", "tap bt_delete", "button positive",
                                   "menu action_add", "type ed_title Trip", "tap popup_start_calendar", "date 2027-01-10", "tap popup_end_calendar", "date 2027-01-05", "tap bt_save");
            Assert.Contains("MvxListView#listView1 4 items", screens[2]);
            Assert.Contains("TextView \"Vacation\"", screens[2]);
            Assert.Contains("MvxListView#listView1 5 items", screens[9]);
            Assert.Contains("TextView \"Course\"\n      TextView \"10 Jan 2027\"\n      TextView \" to 12 Jan 2027\"", screens[9]);
            Assert.Contains("TextView \"Course B\"", screens[12]);
            Assert.Contains("[dialog] Warning", screens[14]);
            Assert.Contains("MvxListView#listView1 4 items", screens[15]);
            Assert.DoesNotContain("Course", screens[15]);
            Assert.Contains("TextView#end_empty_validation \"* End Date cannot be before Start Date\"", screens[22]);
            Assert.Contains("MvxListView#listView1 4 items", screens[22]);
            // A new run still shows four events, so the add and the delete reached the server and
            // the refused save added nothing.
            Assert.Contains("MvxListView#listView1 4 items", Screens(Run("menu itemAccount", "menu action_availability"))[2]);
        }

        [Fact]
        public void FeedbackChecksTheDescriptionAndSendsEachPageByMail()
        {
            // [4] submits an empty description, [5] types one and [6] submits it by mail. Spinner
            // item 1 and item 2 pick the Problem and Suggestion pages, each sent with its own back
            // command at [10] and [14]. Item 4 at [16] opens a store page in the browser.
            var screens = SignedIn("menu itemAccount", "menu action_settings", "tap TxtSendFeedback",
                                   "tap btn_submit", "type edtTxt_feedback Great app", "tap btn_submit", "back",
                                   "item spinner 1", "type edDesc Crash on start", "tap backcommand", "back",
                                   "item spinner 2", "type edDesc Dark mode", "tap backcommand", "back", "item spinner 4");
            // An empty description shows a field error and sends no mail.
            Assert.Contains("error=\"Please enter description\"", screens[4]);
            Assert.DoesNotContain("error=", screens[5]);
            Assert.DoesNotContain("[mail]", screens[4]);
            Assert.Contains("[mail] to=servicedesk@garveno.com subject=\"BRIRENEX Mobile App feedback: General\"", screens[6]);
            Assert.Contains("Great app", screens[6]);
            Assert.Contains("[mail] to=servicedesk@support.example subject=\"BRIRENEX Mobile App feedback: Problem\"", screens[10]);
            Assert.Contains("[mail] to=servicedesk@support.example subject=\"BRIRENEX Mobile App feedback: Suggestion\"", screens[14]);
            Assert.Contains("[browser] https://play.google.com/store/apps/details?id=garveno.brirenex.notification&hl=en", screens[16]);
        }

        [Fact]
        public void APhotoPickedForFeedbackStaysAsItIsInTheGallery()
        {
            // Three photo paths in the data folder, one for each feedback page that takes a
            // picture.
            var photos = new[] { "problem", "suggestion", "compliment" }.Select(name => Path.Combine(_data, name + ".png")).ToArray();
            // A fixed write time that the app's picking must leave unchanged.
            var taken = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            foreach (var photo in photos)
            {
                // Writes the same bytes to each of the three files.
                File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAB9AAAAu4CAIAAAA2XbRtAAAAAElFTkSuQmCC")); // 2000 x 3000
                File.SetLastWriteTimeUtc(photo, taken);
            }
            // Each page is chosen through the spinner and then its picture control is tapped; the
            // third page uses imageView instead of img_screenshot.
            var screens = SignedIn("menu itemAccount", "menu action_settings", "tap TxtSendFeedback",
                                   "item spinner 1", "tap img_screenshot", "pick " + photos[0], "item spinner 2", "tap img_screenshot", "pick " + photos[1],
                                   "item spinner 3", "tap imageView", "pick " + photos[2]);
            Assert.DoesNotContain("error:", string.Join("", screens));
            // An unchanged write time on every file shows the app did not write back to the files
            // it picked.
            Assert.All(photos, photo => Assert.Equal(taken, File.GetLastWriteTimeUtc(photo)));
        }

        [Fact]
        public void APushIsListedAndTappingItOpensTheReloadedTaskList()
        {
            // [1] has 30 rows after scrolling and [2] is the account screen. [3] lists the first
            // push, [4] taps it and [5] lists a second push in slot 0.
            var screens = SignedIn("scroll listView_frontview", "menu itemAccount", "push A new task is offered", "notification 0", "pushnote Two tasks are offered");
            Assert.Contains(NewList + " 30 items", screens[1]);
            Assert.Contains("[notification 0] New Tasks!: A new task is offered", screens[3]);
            Assert.Contains("[MainView]", screens[4]);
            // Back to 26 rows shows that opening the notification reloaded the list from its first
            // page.
            Assert.Contains(NewList + " 26 items", screens[4]);
            Assert.Contains("[notification 0] New Tasks!: Two tasks are offered", screens[5]);
        }

        [Fact]
        public void AfterTheSessionExpiresASavedPasswordSignsInAgainAndOtherwiseTheLoginComes()
        {
            // Signs in with the save-password box ticked, so the password is stored for later.
            Run(SignIn, "type txtPassword Lingua2024", "tap cbSavePassword", "tap btnSignIn");
            // Makes the server expire every token, so the next call needs a new sign-in.
            StandInServer.Post("_stub/expire-tokens");
            // The refresh succeeds without showing the login, because the stored password signs in
            // again.
            var saved = Screens(Run("refresh refresher"));
            Assert.Contains(NewList + " 26 items", saved[1]);
            Assert.DoesNotContain("[LoginView]", saved[1]);
            // Signs out and signs in again without ticking the box, so after the tokens expire the
            // refresh ends on the login screen.
            Run("menu itemAccount", "tap ButtonSignOut", SignIn, "type txtPassword Lingua2024", "tap btnSignIn");
            StandInServer.Post("_stub/expire-tokens");
            Assert.Contains("[LoginView]", Screens(Run("refresh refresher"))[1]);
        }

        [Fact]
        public void OnATabletTheDetailPaneShowsTheFirstTaskThenTheTappedRowWhichTheMenuRejects()
        {
            _options = "--tablet";
            // [1] goes back to the list with the detail pane showing the first row, [2] opens row
            // 2 and [3] goes back, where the pane now shows that row. [4] asks to reject, [5]
            // confirms with the negative button and [7] is the rejected tab.
            var screens = SignedIn("back", "item listView_frontview 2", "back", "menu itemReject", "button negative", "back", "page 2");
            Assert.Contains("menu: itemView \"Accept\", itemReject \"Reject\"", screens[1]);
            Assert.Contains("LinearLayout#layoutdetails\n        TextView \"WWI Web - Release notes (it-IT)\"", screens[1]);
            Assert.Contains("LinearLayout#layoutdetails\n        TextView \"WWI Web - FAQ update (de-DE)\"", screens[3]);
            // Only the format of the due date is checked: year, month, day, then time with AM or
            // PM.
            Assert.Matches("TextView \"Due \\d{4} [A-Z][a-z]{2} \\d\\d \\d\\d:\\d\\d [AP]M\"", screens[3]);
            Assert.Contains("[dialog] Reject Task", screens[4]);
            Assert.Contains("MvxListView#listviewreject 1 items", screens[7]);
            Assert.Contains("TextView \"WWI Web - FAQ update (de-DE)\"", screens[7]);
        }

        [Fact]
        public void OnATabletTranslateOpensTheEditorOfACteTaskAndRefusesAnyOther()
        {
            _options = "--tablet";
            // [4] is the translate action on the first accepted task, which opens the editor in
            // the browser; \d+ accepts any port. [8] is the same action after picking accepted row
            // 1, which is refused.
            var screens = SignedIn("back", "page 1", "back", "menu assignMetod", "back", "item accetedTaskList 1", "back", "menu assignMetod");
            Assert.Matches("\\[browser\\] http://127\\.0\\.0\\.1:\\d+/cte/editor/40131\n", screens[4]);
            Assert.Contains("[dialog] Error\n  This task is not CTE-enabled, so it cannot be opened on a mobile device", screens[8]);
        }

        [Fact]
        public void OnATabletTranslateWithNoAcceptedTaskDoesNothing()
        {
            _options = "--tablet";
            // Signs in directly as the second account, which has no accepted task. [5] is its
            // empty accepted tab and [6] is after the translate action.
            var screens = Screens(Run("type txtUsername Fabnet\\ben.keller", "type txtPassword Words4Ever", "tap btnSignIn", "back", "page 1", "menu assignMetod"));
            Assert.Contains("TextView#acceptEmptyList \"No tasks to show.\"", screens[5]);
            Assert.DoesNotContain("error:", screens[6]);
            Assert.Contains("[MainView]", screens[6]);
        }

        [Fact]
        public void OnAPortugueseDeviceTheFeedbackPagesAreInPortuguese()
        {
            // The run uses a Brazilian Portuguese locale; [3] is the feedback page opened through
            // account and settings.
            _options = "--locale pt-BR";
            var screens = SignedIn("menu itemAccount", "menu action_settings", "tap TxtSendFeedback");
            Assert.Contains("MvxSpinner#spinner selected=\"Geral\"", screens[3]);
            Assert.Contains("hint=\"Digite aqui o seu comentário!\"", screens[3]);
        }
    }
}
