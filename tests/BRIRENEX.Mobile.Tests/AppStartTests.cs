/*
 * Checks which screen the core shows first at start, depending on whether a credential was saved
 * and which device type it records, and that a password survives encryption and decryption. Each
 * test builds a new CoreHost, which resets Mvx and uses a new data folder. The class shares the
 * "app" collection with the device tests.
 */
using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.DataSaver;
using System.Linq;
using Xunit;

namespace BRIRENEX.Mobile.Tests
{
    [Collection("app")]
    public class AppStartTests
    {
        /// <summary>
        /// Saves the credential, then polls loading until the token reads back, because the save
        /// runs asynchronously. Callers create the CoreHost first, because its constructor resets
        /// Mvx and registers a new file store.
        /// </summary>
        private static void SaveCredential(string deviceType)
        {
            new CredentialSaver().RequestAsyncSave(new UserCredential { Username = "vendor1", Token = "saved-token", DeviceType = deviceType });
            CoreHost.WaitFor(() => { new CredentialSaver().RequestAsyncLoad(out var saved); return saved.Token == "saved-token"; });
        }

        [Fact]
        public void WithNothingSavedTheLoginScreenComesFirst()
        {
            var host = new CoreHost();
            host.Start();
            Assert.IsType<LoginViewModel>(host.Top);
        }

        [Fact]
        public void ASavedTokenOnAPhoneOpensTheMainScreen()
        {
            var host = new CoreHost();
            SaveCredential("Phone");
            host.Start();
            // The server refuses this token, which then sends the user to the login screen.
            var main = host.Shown.OfType<MainViewModel>().Single();
            Assert.Equal("saved-token", main.CurrentUserCredential.Token);
            Assert.NotNull(main.TaskView);
            CoreHost.WaitFor(() => host.Top is LoginViewModel);
        }

        /// <summary>
        /// The saved DeviceType decides the first screen, not the host's Phone default: Tablet
        /// shows the task types, null falls back to login, and neither shows the main screen.
        /// </summary>
        [Theory]
        [InlineData("Tablet", typeof(TaskTypeListViewModel))]
        [InlineData(null, typeof(LoginViewModel))]
        public void ASavedTokenElsewhereOpensTheTaskTypesAndWithoutADeviceTheLogin(string deviceType, System.Type firstScreen)
        {
            var host = new CoreHost();
            SaveCredential(deviceType);
            host.Start();
            Assert.Contains(firstScreen, host.Shown.Select(v => v.GetType()));
            Assert.DoesNotContain(host.Shown, v => v is MainViewModel);
        }

        [Fact]
        public void ASavedPasswordDecryptsToWhatWasEncrypted()
        {
            new CoreHost();
            var viewModel = MvvmCross.Mvx.IoCProvider.IoCConstruct<LoginViewModel>();
            var encrypted = viewModel.EncryptPassword("pa$$word ü");
            Assert.NotEqual("pa$$word ü", encrypted);
            Assert.Equal("pa$$word ü", viewModel.DecryptPassword(encrypted));
        }
    }
}
