// Stand-in for MvvmCross's MvxCommand and MvxCommand<T> (MvvmCross.Commands): runs the action when
// CanExecute allows it.
using System;

namespace MvvmCross.Commands
{
    public class MvxCommand : IMvxCommand
    {
        readonly Action execute;
        readonly Func<bool> canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Handlers are held strongly here, unlike MvvmCross's default weak command helper.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool CanExecute() => canExecute == null || canExecute();
        public bool CanExecute(object parameter) => CanExecute();

        public void Execute()
        {
            if (CanExecute())
                execute();
        }

        public void Execute(object parameter) => Execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public class MvxCommand<T> : IMvxCommand<T>, IMvxCommand
    {
        readonly Action<T> execute;
        readonly Func<T, bool> canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(T parameter) => canExecute == null || canExecute(parameter);
        public bool CanExecute(object parameter) => CanExecute(MvxCommandParameter.Cast<T>(parameter));
        public bool CanExecute() => CanExecute(default(T));

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                execute(parameter);
        }

        public void Execute(object parameter) => Execute(MvxCommandParameter.Cast<T>(parameter));
        public void Execute() => Execute(default(T));

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    static class MvxCommandParameter
    {
        /// <summary>ICommand's object parameter as T (null gives default(T); convertible values are converted).</summary>
        public static T Cast<T>(object parameter)
        {
            if (parameter == null)
                return default(T);
            if (parameter is T t)
                return t;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            // Convertible values, such as a string of digits for an int, are converted here;
            // MvvmCross's MvxCommand<T> casts the parameter instead, so there such a value throws.
            return (T)Convert.ChangeType(parameter, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
