// Stand-in for MvvmCross's view models, application, app start and view-model loading.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.IoC;

namespace MvvmCross.ViewModels
{
    /// <summary>
    /// Property changes are raised through the main-thread dispatcher, with the name taken from the
    /// calling member or from a property expression, including one wrapped in a conversion. The
    /// loader returns the view model of an instance request unchanged. Otherwise it builds one
    /// through the container and runs Prepare, then a public one-argument Prepare (only with a
    /// non-null parameter that method accepts), then a public Init taking nothing or that
    /// parameter, and finally Initialize.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var member = property.Body as MemberExpression ?? (MemberExpression)((UnaryExpression)property.Body).Operand;
            RaisePropertyChanged(member.Member.Name);
        }

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string whichProperty = "")
        {
            var args = new PropertyChangedEventArgs(whichProperty);
            InvokeOnMainThread(() => PropertyChanged?.Invoke(this, args));
        }
    }

    public interface IMvxViewModel : INotifyPropertyChanged
    {
        void Prepare();
        Task Initialize();
        Task InitializeTask { get; set; }
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public Task InitializeTask { get; set; }
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public class MvxPresentationHint
    {
        public MvxPresentationHint() : this((MvxBundle)null) { }

        public MvxPresentationHint(MvxBundle body)
        {
            Body = body ?? new MvxBundle();
        }

        public MvxBundle Body { get; }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest() { }

        public MvxViewModelRequest(Type viewModelType)
        {
            ViewModelType = viewModelType;
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>A request for a view model the navigation service has already created.</summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance) : base(viewModelInstance.GetType())
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; set; }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, object parameter = null);
    }

    /// <summary>
    /// Creates a view model through IoC and runs its life cycle: Prepare(), Prepare(parameter), a
    /// public Init taking the parameter (or nothing), then Initialize(), whose task is kept.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, object parameter = null)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest)
                return instanceRequest.ViewModelInstance;

            var viewModel = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
            // savedState is never read here, while MvvmCross hands a saved-state bundle on to the
            // view model's ReloadState.
            RunLifecycle(viewModel, parameter);
            return viewModel;
        }

        public static void RunLifecycle(IMvxViewModel viewModel, object parameter)
        {
            viewModel.Prepare();
            var prepare = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == "Prepare" && m.GetParameters().Length == 1
                                     && (parameter == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(parameter)));
            if (prepare != null && parameter != null)
                prepare.Invoke(viewModel, new[] { parameter });

            var init = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Init")
                .FirstOrDefault(m => m.GetParameters().Length == 0
                                     || (m.GetParameters().Length == 1 && parameter != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(parameter)));
            if (init != null)
            {
                // An async Init is started, not awaited, as MvvmCross does.
                init.Invoke(viewModel, init.GetParameters().Length == 0 ? null : new[] { parameter });
            }

            // Initialize's task is stored as it is, whereas in MvvmCross InitializeTask is an
            // MvxNotifyTask that wraps the Initialize call.
            viewModel.InitializeTask = viewModel.Initialize();
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
        void ResetStart();
    }

    public interface IMvxApplication
    {
        void Initialize();
    }

    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        /// <summary>The creatable types of the assembly that holds the app class.</summary>
        protected IEnumerable<Type> CreatableTypes() => GetType().Assembly.CreatableTypes();

        protected void RegisterAsLazySingleton(IEnumerable<ServiceTypeAndImplementationTypePair> pairs) =>
            pairs.RegisterAsLazySingleton(Mvx.IoCProvider);

        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart =>
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton(typeof(IMvxAppStart), typeof(TMvxAppStart));
    }
}
