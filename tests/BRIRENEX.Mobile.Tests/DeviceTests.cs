/*
 * Runs the device program as a separate process for each Run, feeding it typed commands on
 * standard input and checking the screens, dialogs, toasts and browser pages it prints. All Runs
 * in one test share that test's data folder, so what one Run saves is there for the next. The
 * server is reset for each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BRIRENEX.Mobile.Tests
{
    /// <summary>
    /// The app as a user runs it: the device stand-in boots it against the service stand-in, takes
    /// typed commands and prints each screen.
    /// </summary>
    [Collection("app")]
    public partial class DeviceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty data folder.
        /// </summary>
        private readonly string _data = Directory.CreateTempSubdirectory("brirenex-device-").FullName;

        /// <summary>The device's options for the runs of a test, e.g. --tablet.</summary>
        private string _options = "";

        public DeviceTests()
        {
            StandInServer.EnsureStarted();
            // Resets the server's state so that nothing a previous test did carries over.
            StandInServer.Post("_stub/reset");
        }

        /// <summary>Runs the device with these commands and returns all it printed.</summary>
        private string Run(params string[] commands)
        {
            // Takes the build configuration from the test output folder. For …/bin/Debug/net10.0/
            // the trimmed path ends in net10.0, whose parent folder is Debug.
            var configuration = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;
            var device = Path.Combine(StandInServer.RepoRoot, "stubs", "Device", "bin", configuration, "net10.0", "BRIRENEX.Device.dll");
            var start = new ProcessStartInfo("dotnet", $"\"{device}\" --data \"{_data}\" {_options}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            // All commands are written first and "quit" ends the session. The output is read
            // asynchronously before waiting, so the process cannot stall on a full output pipe. It
            // must exit with code 0 within two minutes.
            using (var process = Process.Start(start))
            {
                foreach (var command in commands) process.StandardInput.WriteLine(command);
                process.StandardInput.WriteLine("quit");
                var output = process.StandardOutput.ReadToEndAsync();
                Assert.True(process.WaitForExit(120000), "the device did not quit");
                Assert.Equal(0, process.ExitCode);
                return output.Result;
            }
        }

        private const string SignIn = "type txtUsername Fabnet\\anna.rossi";

        [Fact]
        public void WithNothingSavedTheLoginScreenShowsItsFields()
        {
            var screen = Run();
            Assert.StartsWith("[LoginView]", screen.Substring(screen.IndexOf("[LoginView]")));
            Assert.Contains("EditText#txtUsername \"Fabnet\\\"", screen);
            Assert.Contains("EditText#txtTenant \"Fabrikam\"", screen);
            Assert.Contains("CheckBox#cbSavePassword \"Save password\" [ ]", screen);
            Assert.Contains("Button#btnSignIn \"Sign in\"", screen);
            Assert.Contains("TextView#txtInstruction", screen);
            Assert.Contains("TextView#txtClickHere \"Don't have an account? Click here\"", screen);
        }

        [Fact]
        public void SigningInChecksThePasswordAndOpensTheNewTasks()
        {
            // Signing in with no password raises the Validation dialog and a wrong password raises
            // the Authentication Failed dialog, each closed with its positive button, before the
            // right password opens the main screen.
            var screen = Run(SignIn, "tap btnSignIn", "button positive",
                             "type txtPassword wrong", "tap btnSignIn", "button positive",
                             "type txtPassword Lingua2024", "tap btnSignIn");
            Assert.Contains("[dialog] Validation", screen);
            Assert.Contains("[dialog] Authentication Failed", screen);
            // Only the last printed main screen is checked, with the New tab selected and 26 items
            // in the list.
            var main = screen.Substring(screen.LastIndexOf("[MainView]"));
            Assert.Contains("TextView \"New\" (selected)", main);
            Assert.Contains("TextView \"Accepted\"", main);
            Assert.Contains("TextView \"Rejected\"", main);
            Assert.Contains("MvxSwipeListView#listView_frontview 26 items", main);
            Assert.Contains("TextView \"WWI Web - Release notes (it-IT)\"", main);
            Assert.Contains("TextView \"en-US ► it-IT\"", main);
        }

        [Fact]
        public void StartingAgainAfterSigningInGoesStraightToTheMainScreen()
        {
            // The first Run signs in and leaves its data in the shared folder, so the second Run
            // starts with that data and skips login.
            Run(SignIn, "type txtPassword Lingua2024", "tap btnSignIn");
            var screen = Run();
            Assert.DoesNotContain("[LoginView]", screen);
            Assert.Contains("MvxSwipeListView#listView_frontview 26 items", screen.Substring(screen.IndexOf("[MainView]")));
        }

        [Fact]
        public void HelpAndClickHereOpenTheirPages()
        {
            var screen = Run("tap btnInstruction", "back", "tap txtClickHere");
            Assert.Contains("[browser] https://mobileapps.vendor.example/AndroidInstructionManual.html", screen);
            Assert.Contains("[browser] https://partners.vendor.example/WorkWithUs/Introduction.aspx", screen);
        }

        [Fact]
        public void ANewUserIsAskedToRateTheAppAfterAnAcceptAndNoEndsTheAsking()
        {
            // Swiping row 0 right accepts a task and brings up the rating prompt, whose positive
            // button is No. A search starting just after the first prompt finds no second one, so
            // the later swipe runs without the prompt.
            var screen = Run(SignIn, "type txtPassword Lingua2024", "tap btnSignIn",
                             "swipe listView_frontview 0 right", "button positive", "swipe listView_frontview 0 right");
            var asked = screen.IndexOf("[dialog] Rate BRIRENEX Tasks");
            Assert.True(asked >= 0, "the rating prompt did not show");
            Assert.Contains("[positive] No", screen.Substring(asked));
            Assert.Contains("[toast] Accepting task WWI Web - Onboarding emails (de-DE)", screen.Substring(asked));
            Assert.Equal(-1, screen.IndexOf("[dialog] Rate BRIRENEX Tasks", asked + 1));
        }
    }
}
