// Stand-in for MvvmCross's MvxApplication (MvvmCross.ViewModels): Initialize, the view model
// locator (CreateDefaultViewModelLocator) and the app start registration.
using MvvmCross.IoC;

namespace MvvmCross.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();
        IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request);
    }

    public abstract class MvxApplication : IMvxApplication
    {
        IMvxViewModelLocator defaultLocator;

        public virtual void Initialize() { }

        /// <summary>The app's locator, created once by CreateDefaultViewModelLocator.</summary>
        public IMvxViewModelLocator DefaultLocator => defaultLocator ?? (defaultLocator = CreateDefaultViewModelLocator());

        public virtual IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request) => DefaultLocator;

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator() => new MvxDefaultViewModelLocator();

        /// <summary>Registers TMvxAppStart as IMvxAppStart, built with injection on first Resolve.</summary>
        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(() => Mvx.IoCProvider.IoCConstruct<TMvxAppStart>());
        }
    }
}
