// Stand-in for MvvmCross's commands.
using System;
using System.Windows.Input;

namespace MvvmCross.Commands
{
    public interface IMvxCommand : ICommand
    {
        void Execute();
        bool CanExecute();
        void RaiseCanExecuteChanged();
    }

    public interface IMvxCommand<in T> : IMvxCommand
    {
        void Execute(T parameter);
        bool CanExecute(T parameter);
    }

    public class MvxCommand : IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute() => _canExecute == null || _canExecute();
        public bool CanExecute(object parameter) => CanExecute();
        public void Execute() { if (CanExecute()) _execute(); }
        public void Execute(object parameter) => Execute();
        /// <summary>
        /// In this stub the event is raised at once on the calling thread; MvvmCross commands can
        /// dispatch it to the UI thread.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class MvxCommand<T> : IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute() => CanExecute(default(T));
        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);
        public bool CanExecute(object parameter) => CanExecute(Cast(parameter));
        public void Execute() => Execute(default(T));
        public void Execute(T parameter) { if (CanExecute(parameter)) _execute(parameter); }
        public void Execute(object parameter) => Execute(Cast(parameter));
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>A parameter of another type (a view's event args, say) arrives as default(T).</summary>
        private static T Cast(object parameter) => parameter is T typed ? typed : default(T);
    }
}
