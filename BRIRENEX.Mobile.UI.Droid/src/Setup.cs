/*
 * Configures MvvmCross startup on Android for the core App: it starts services early, builds a
 * custom view presenter, adds extra view namespaces, registers platform singletons and adds two
 * custom binding targets. MvvmCross calls these overrides itself during setup, with
 * InitializeFirstChance running before InitializeLastChance. The presenter is also registered
 * under its concrete type, so other code can resolve the same instance MvvmCross uses.
 */
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Util;
using Java.Util;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using BRIRENEX.Mobile.Core;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.UI.Droid.Bindings;
using BRIRENEX.Mobile.UI.Droid.Views;
using BRIRENEX.Mobile.UI.Droid.Views.ViewPresenters;
using Xamarin;

namespace BRIRENEX.Mobile.UI.Droid
{
    public class Setup : MvxAndroidSetup<Core.App>
    {
        protected override void InitializeFirstChance()
        {
            // Sets up the Azure Mobile Services client platform before the base first-chance setup
            // runs.
            CurrentPlatform.Init();
            // Analytics and Crashes are started ahead of base.InitializeFirstChance, so they are
            // active for the rest of startup.
            AppCenter.Start("YOUR_APP_SECRET",
                              typeof(Analytics), typeof(Crashes));
            Insights.Initialize("YOUR_APP_SECRET", ApplicationContext);
            base.InitializeFirstChance();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // The presenter is built from the view model assemblies so it can map view models to
            // their views.
            var presenter = new CustomDroidViewPresenter(ApplicationContext, GetViewModelAssemblies());
            // Registering the concrete type lets other code resolve this same presenter instance
            // directly, beyond the interface MvvmCross receives.
            Mvx.IoCProvider.RegisterSingleton<CustomDroidViewPresenter>(presenter);
            return presenter;
        }
        protected override IMvxApplication CreateApp()
        {
            return new BRIRENEX.Mobile.Core.App();
        }

        protected override IEnumerable<string> ViewNamespaces
        {
            get
            {
                // The cast requires the base value to be a list that accepts Add; the added
                // namespaces are searched when view types are named in layouts.
                var namespaces = (IList<string>)base.ViewNamespaces;
                namespaces.Add("BRIRENEX.Mobile.UI.Droid.Controls");
                namespaces.Add("BRIRENEX.Mobile.UI.Droid.Utilities");
                return namespaces;
            }
        }

        protected DebugTrace CreateDebugTrace()
        {
            return new DebugTrace();
        }

        protected override void InitializeLastChance()
        {
            var errorDisplayer = new ErrorDisplayer(ApplicationContext);

            // Base initialization runs first, and then each platform implementation is registered
            // as one shared instance for the core interfaces.
            base.InitializeLastChance();
            Mvx.IoCProvider.RegisterSingleton<IDeviceDetails>(new CustomDroidDetails());
            Mvx.IoCProvider.RegisterSingleton<IVersionDetail>(new VersionDetail());
            Mvx.IoCProvider.RegisterSingleton<ILogger>(new Logger());
            Mvx.IoCProvider.RegisterSingleton<ILanguageDetail>(new LanguageDetail());
        }
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // Base factories are kept, and "ShapeBackground" on LinearLayout and "CustomText" on
            // TextView become extra binding target names usable in layouts.
            base.FillTargetFactories(registry);

            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Widget.LinearLayout>("ShapeBackground", (view) =>
            {
                return new ShapeBackgroundBinding(view);
            }));

            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Widget.TextView>("CustomText", (view) =>
            {
                return new CustomTextBinding(view);
            }));
        }
    }
}
