// Stand-in for DoLess.Commands: Command.CreateFromTask and its ICommand with a parameterless Execute().
using System;
using System.Threading.Tasks;

namespace DoLess.Commands
{
    public interface ICommand : System.Windows.Input.ICommand
    {
        bool CanExecute();
        void Execute();
    }

    public static class Command
    {
        public static ICommand CreateFromTask(Func<Task> execute) => new TaskCommand(execute);

        /// <summary>Runs the task without waiting; CanExecute is false while it runs, so a second Execute is ignored.</summary>
        class TaskCommand : ICommand
        {
            readonly Func<Task> execute;
            bool running;

            public TaskCommand(Func<Task> execute)
            {
                this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            }

            public event EventHandler CanExecuteChanged;

            public bool CanExecute() => !running;
            bool System.Windows.Input.ICommand.CanExecute(object parameter) => CanExecute();
            void System.Windows.Input.ICommand.Execute(object parameter) => Execute();

            public async void Execute()
            {
                if (running) return;
                running = true;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                try
                {
                    await execute();
                }
                finally
                {
                    running = false;
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
