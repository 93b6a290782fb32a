using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BRIRENEX.Mobile.Interfaces;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Json;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace BRIRENEX.Mobile.Tests
{
    /// <summary>
    /// The core as the app joins it, without Android: a fresh IoC with the replacement's
    /// navigation, File store, JSON and messenger, the core App initialised, and a presenter,
    /// browser and device details that record what the core asks of the platform.
    /// </summary>
    public sealed class CoreHost : IMvxViewPresenter, IMvxWebBrowserTask
    {
        public readonly string DataFolder = Directory.CreateTempSubdirectory("brirenex-core-").FullName;
        public readonly List<IMvxViewModel> Shown = new List<IMvxViewModel>();
        public readonly List<string> WebPages = new List<string>();
        public readonly List<string> Errors = new List<string>();

        private static CoreHost _previous;

        public CoreHost(DeviceType deviceType = DeviceType.Phone)
        {
            StandInServer.EnsureStarted();
            _previous?.WaitUntilQuiet();
            _previous = this;
            Mvx.Reset();
            var ioc = Mvx.IoCProvider;
            ioc.RegisterSingleton<IMvxJsonConverter>(new MvxJsonConverter());
            ioc.RegisterSingleton<IMvxFileStore>(new MvxFileStore(DataFolder));
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            var loader = new MvxViewModelLoader();
            ioc.RegisterSingleton<IMvxViewModelLoader>(loader);
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService(loader));
            ioc.RegisterSingleton<IMvxViewPresenter>(this);
            ioc.RegisterSingleton<IMvxWebBrowserTask>(this);
            ioc.RegisterSingleton<ILanguageDetail>(new Details());
            ioc.RegisterSingleton<IDeviceDetails>(new Details { DeviceType = deviceType });
            ioc.RegisterSingleton<IVersionDetail>(new Details());
            new Core.App().Initialize();
            Mvx.IoCProvider.Resolve<Core.IErrorSource>().ErrorReported += (s, e) => { lock (Errors) Errors.Add(e.Message); };
        }

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        /// <summary>
        /// Waits until the app has written nothing to its folder for a moment, so that work it
        /// left running does not write into the next test's folder.
        /// </summary>
        private void WaitUntilQuiet()
        {
            var folder = new DirectoryInfo(DataFolder);
            WaitFor(() => folder.GetFiles().Select(f => f.LastWriteTimeUtc).DefaultIfEmpty().Max() < DateTime.UtcNow.AddMilliseconds(-400));
        }

        /// <summary>
        /// Starts the app and waits until the credential that the start saves in the background
        /// has stayed the same for a moment, so that no late write reaches the next test's folder.
        /// </summary>
        public void Start()
        {
            Resolve<IMvxAppStart>().Start();
            string last = null;
            var stableSince = DateTime.UtcNow;
            WaitFor(() =>
            {
                Resolve<IMvxFileStore>().TryReadTextFile("user.credential.xml", out var saved);
                if (saved != last) { last = saved; stableSince = DateTime.UtcNow; }
                return saved != null && DateTime.UtcNow - stableSince > TimeSpan.FromMilliseconds(300);
            });
        }

        public IMvxViewModel Top => Shown.Count == 0 ? null : Shown[Shown.Count - 1];

        public Task<bool> Show(MvxViewModelRequest request)
        {
            lock (Shown) Shown.Add(((MvxViewModelInstanceRequest)request).ViewModelInstance);
            return Task.FromResult(true);
        }

        public Task<bool> ChangePresentation(MvxPresentationHint hint) => Task.FromResult(true);

        public Task<bool> Close(IMvxViewModel viewModel) => Task.FromResult(true);

        public void ShowWebPage(string url) => WebPages.Add(url);

        /// <summary>Waits for a condition that the core reaches on its own threads.</summary>
        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("condition not reached");
                System.Threading.Thread.Sleep(20);
            }
        }

        private sealed class Details : ILanguageDetail, IDeviceDetails, IVersionDetail
        {
            public string GetLanguage() => "en";
            public string GetAppLanguage() => "en";
            public Platform Platform => Platform.Droid;
            public DeviceType DeviceType { get; set; }
            public string GetAppVersion() => "1.0";
        }
    }

}
