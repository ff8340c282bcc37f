// Stand-in for MvvmCross's setup (MvvmCross.Core.MvxSetup): the start-up sequence the platform
// setup (MvxAndroidSetup) builds on.
using System.Threading;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        public bool IsInitialized { get; private set; }

        public IMvxApplication App { get; private set; }

        /// <summary>
        /// Once: container, main-thread context, navigation service, platform services (presenter),
        /// the app (registered as IMvxApplication, then Initialize), then InitializeLastChance.
        /// </summary>
        public virtual void Initialize()
        {
            if (IsInitialized)
                return;
            IsInitialized = true;

            var ioc = Mvx.IoCProvider;
            if (MvxMainThread.Context == null)
                MvxMainThread.Context = SynchronizationContext.Current;
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());

            InitializePlatformServices();

            App = CreateApp();
            ioc.RegisterSingleton<IMvxApplication>(App);
            App.Initialize();

            InitializeLastChance();
        }

        /// <summary>Platform registrations (the presenter among them) made before the app initializes.</summary>
        protected virtual void InitializePlatformServices() { }

        protected abstract IMvxApplication CreateApp();

        protected virtual void InitializeLastChance() { }
    }
}
