/*
 * Supplies Android implementations for the shared core. Fixed device details are reported, and a
 * logger keeps an accumulating text in Common and mirrors it to the console and to a file on
 * external storage. A view presenter adjusts navigation: it resets shared parameters before
 * showing login, and on tablets it also passes task-detail view models to the main view's detail
 * pane.
 */
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.App;
using BRIRENEX.Mobile.Interfaces;
using BRIRENEX.Mobile.UI.Droid.Utilities;

namespace BRIRENEX.Mobile.UI.Droid.Views.ViewPresenters
{
    public class CustomDroidDetails : IDeviceDetails
    {
        public Platform Platform => Platform.Droid;

        /// <summary>
        /// Always reports Phone, whatever the screen size.
        /// </summary>
        public DeviceType DeviceType => DeviceType.Phone;
    }

    public class Logger : ILogger
    {
        public void PrintLoggerMessage(string message)
        {
            try
            {

                // The builder is shared through Common and grows with every message; nothing here
                // clears it.
                if (Common.ErrorBuilder == null)
                {
                    Common.ErrorBuilder = new System.Text.StringBuilder();
                }

                Common.ErrorBuilder.Append(message);
                System.Console.WriteLine($"**********Common.ErrorBuilder:{Common.ErrorBuilder.ToString()}");
                Java.IO.File path = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory, "BRIRENEX Mobile");
                if (!path.Exists())
                {
                    path.Mkdir();
                }
                Java.IO.File file = new Java.IO.File(path, "kindleLog.txt");
                // A FileWriter opened without the append flag overwrites the file, so each call
                // writes the whole accumulated text and the file always holds every message so
                // far.
                Java.IO.FileWriter filewriter = new Java.IO.FileWriter(file);
                try
                {
                    filewriter.Append(Common.ErrorBuilder.ToString());
                    filewriter.Flush();
                }
                finally
                {
                    filewriter.Close();
                }
            }
            catch (Java.IO.IOException e)
            { e.PrintStackTrace(); }
        }
    }

    public class CustomDroidViewPresenter : MvxAndroidViewPresenter
    {
        Activity parentActivity;
        private Context _context;
        public CustomDroidViewPresenter(Context context,IEnumerable<Assembly> assemblies)
               : base(assemblies)
        {
            _context = context;
        }
        public override Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            return base.ChangePresentation(hint);
        }
        public override Task<bool> Show(MvxViewModelRequest request)
        {
            try
            {
                if (request.ViewModelType == typeof(BRIRENEX.Mobile.Core.ViewModels.LoginViewModel))
                {
                    // Login resets shared parameters first and skips the tablet handling.
                    Common.ResetParameter();
                    return base.Show(request);
                }
                if (Utilities.Common.IsTablet(_context))
                {
                    if (request.ViewModelType == typeof(BRIRENEX.Mobile.Core.ViewModels.TaskDetailViewModel))
                    {
                        // On tablets the task-detail view model is loaded here and handed to the
                        // main view's detail pane. base.Show is still called afterwards with the
                        // same request.
                        var viewModelLoader = MvvmCross.Mvx.IoCProvider.Resolve<IMvxViewModelLoader>();
                        var viewModelObject = viewModelLoader.LoadViewModel(request, null, null);
                        MainView.MainViewStatic.DetailView((BRIRENEX.Mobile.Core.ViewModels.TaskDetailViewModel)viewModelObject);
                        return base.Show(request);
                    }

                    else
                    {
                        return base.Show(request);
                    }
                }
                else
                {
                    return base.Show(request);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and then rethrown, so the caller still receives the
                // exception.
                Common.ErrorLogger(e, "CustomDroidViewPresenter_show");
                throw e;
            }
        }
    }
}
