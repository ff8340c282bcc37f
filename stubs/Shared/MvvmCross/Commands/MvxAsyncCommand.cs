// Stand-in for MvvmCross's MvxAsyncCommand and MvxAsyncCommand<T> (MvvmCross.Commands): Execute
// starts the task without waiting, ExecuteAsync awaits it; unless concurrent executions are
// allowed, a call while the task runs is ignored and CanExecute is false.
using System;
using System.Threading.Tasks;

namespace MvvmCross.Commands
{
    public abstract class MvxAsyncCommandBase
    {
        readonly bool allowConcurrentExecutions;
        int running;

        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            this.allowConcurrentExecutions = allowConcurrentExecutions;
        }

        /// <summary>
        /// A plain event holds its handlers strongly, unlike MvvmCross's default command helper,
        /// which subscribes them weakly.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public bool IsRunning => running > 0;

        protected bool CanRun => allowConcurrentExecutions || !IsRunning;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected async Task Run(Func<Task> task)
        {
            running++;
            if (running == 1)
                RaiseCanExecuteChanged();
            try
            {
                await task();
            }
            finally
            {
                running--;
                if (running == 0)
                    RaiseCanExecuteChanged();
            }
        }

        /// <summary>Fire and forget: a failure is reported on the error output.</summary>
        protected void Start(Task task)
        {
            task.ContinueWith(t => Console.Error.WriteLine($"MvvmCross: command failed: {t.Exception}"),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        readonly Func<Task> execute;
        readonly Func<bool> canExecute;

        /// <summary>
        /// Only a Func&lt;Task&gt; is taken and there is no Cancel, unlike MvvmCross, whose async
        /// commands also accept a delegate taking a CancellationToken and can cancel the running
        /// task.
        /// </summary>
        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public bool CanExecute() => CanRun && (canExecute == null || canExecute());
        public bool CanExecute(object parameter) => CanExecute();

        public Task ExecuteAsync(object parameter = null) => CanExecute() ? Run(execute) : Task.CompletedTask;

        public void Execute() => Start(ExecuteAsync());
        public void Execute(object parameter) => Execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand<T>, IMvxAsyncCommand
    {
        readonly Func<T, Task> execute;
        readonly Func<T, bool> canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public bool CanExecute(T parameter) => CanRun && (canExecute == null || canExecute(parameter));
        public bool CanExecute(object parameter) => CanExecute(MvxCommandParameter.Cast<T>(parameter));
        public bool CanExecute() => CanExecute(default(T));

        public Task ExecuteAsync(T parameter) => CanExecute(parameter) ? Run(() => execute(parameter)) : Task.CompletedTask;
        Task IMvxAsyncCommand.ExecuteAsync(object parameter) => ExecuteAsync(MvxCommandParameter.Cast<T>(parameter));

        public void Execute(T parameter) => Start(ExecuteAsync(parameter));
        public void Execute(object parameter) => Execute(MvxCommandParameter.Cast<T>(parameter));
        public void Execute() => Execute(default(T));
    }
}
