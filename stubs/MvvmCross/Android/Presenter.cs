// Stand-in for MvvmCross.Platforms.Android.Presenters: the view presenter that starts the activity of a view model.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Emulation;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    /// <summary>
    /// Shows a view model by starting its activity (found by the view's typed ViewModel property or by
    /// name) from the top activity; the request travels with the intent. Close finishes the activity
    /// showing the view model.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter
    {
        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            var assemblies = (androidViewAssemblies ?? Enumerable.Empty<Assembly>()).ToList();
            if (Emulator.AppAssembly != null) assemblies.Add(Emulator.AppAssembly);
            MvxViewsContainer.AddViews(assemblies.Distinct());
        }

        protected Activity CurrentActivity => Emulator.TopActivity;

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = MvxViewsContainer.ViewFor(request.ViewModelType);
            if (viewType == null)
            {
                MvxAndroidLog.Instance.Log(MvxLogLevel.Error, "No view found for {0}", request.ViewModelType?.Name);
                return Task.FromResult(false);
            }
            var activity = CurrentActivity;
            var context = (Context)activity ?? global::Android.App.Application.Context;
            var intent = new Intent(context, viewType);
            MvxAndroidViewModelRequests.Put(intent, request);
            if (activity == null) intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
            return Task.FromResult(true);
        }

        public virtual Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            // Every hint is only logged and reported as unhandled here, close and pop-to-root
            // hints included, which MvvmCross's own presenter acts on.
            MvxAndroidLog.Instance.Log(MvxLogLevel.Debug, "Presentation hint {0} not handled", hint?.GetType().Name);
            return Task.FromResult(false);
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            foreach (var activity in Emulator.Activities.Reverse())
            {
                if (activity.IsFinishing) continue;
                if (activity is MvvmCross.Binding.BindingContext.IMvxBindingContextOwner owner && ReferenceEquals(owner.BindingContext?.DataContext, viewModel))
                {
                    activity.Finish();
                    return Task.FromResult(true);
                }
            }
            return Task.FromResult(false);
        }
    }
}
