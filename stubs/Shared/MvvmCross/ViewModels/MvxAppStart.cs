// Stand-in for MvvmCross's app start (MvvmCross.ViewModels): Start runs NavigateToFirstViewModel once.
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxAppStart
    {
        void Start(object hint = null);
        Task StartAsync(object hint = null);
        bool IsStarted { get; }
        void ResetStart();
    }

    public abstract class MvxAppStart : IMvxAppStart
    {
        protected IMvxApplication Application { get; }
        protected IMvxNavigationService NavigationService { get; }

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application;
            NavigationService = navigationService;
        }

        public bool IsStarted { get; private set; }

        /// <summary>Starts without waiting; a failure is reported on the error output.</summary>
        public void Start(object hint = null)
        {
            StartAsync(hint).ContinueWith(t => Console.Error.WriteLine($"MvvmCross: app start failed: {t.Exception}"),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        public virtual async Task StartAsync(object hint = null)
        {
            if (IsStarted)
                return;
            IsStarted = true;
            // Goes straight to NavigateToFirstViewModel. MvvmCross first runs an application
            // startup step, but this stub stores Application and never calls it.
            await NavigateToFirstViewModel(hint);
        }

        public virtual void ResetStart() => IsStarted = false;

        protected abstract Task NavigateToFirstViewModel(object hint = null);
    }
}
