using BRIRENEX.Mobile.Core.Models;
using BRIRENEX.Mobile.Core.ViewModels;
using BRIRENEX.Mobile.DataSaver;
using Xunit;

namespace BRIRENEX.Mobile.Tests
{
    [Collection("app")]
    public class AppStartTests
    {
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
            new CredentialSaver().RequestAsyncSave(new UserCredential { Username = "vendor1", Token = "saved-token", DeviceType = "Phone" });
            CoreHost.WaitFor(() => host.Resolve<MvvmCross.Plugin.File.IMvxFileStore>().Exists("user.credential.xml"));
            host.Start();
            // The server refuses this token later, which sends the user to the login screen.
            var main = Assert.IsType<MainViewModel>(host.Shown[0]);
            Assert.Equal("saved-token", main.CurrentUserCredential.Token);
            Assert.NotNull(main.TaskView);
            CoreHost.WaitFor(() => host.Top is LoginViewModel);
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
