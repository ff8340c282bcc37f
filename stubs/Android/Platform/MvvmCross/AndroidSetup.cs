// Stand-in for MvvmCross's Android set-up: MvxAndroidApplication, MvxAndroidSetup(<TApp>) and
// MvxAndroidSetupSingleton. Set-up registers the platform services (current top activity, layout
// bindings, the app's converters, the presenter), then the app (its Initialize), then InitializeLastChance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Runtime;
using MvvmCross.Converters;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup : MvxSetup
    {
        protected MvxAndroidSetup()
        {
            // Acr.UserDialogs.UserDialogs.Init (called by the app's setup) builds the Android dialogs.
            UserDialogs.Factory ??= topActivity => new AndroidUserDialogs(topActivity);
        }

        /// <summary>Where activities (views) and converters are looked for: the setup's assembly.</summary>
        public virtual IEnumerable<Assembly> AndroidViewAssemblies => new[] { GetType().Assembly };

        protected virtual IEnumerable<Assembly> ValueConverterAssemblies => AndroidViewAssemblies;

        protected override void InitializePlatformServices()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            MvxAndroidBindings.Register();
            foreach (var assembly in ValueConverterAssemblies.Distinct())
                MvxValueConverterRegistry.RegisterAll(assembly);
            RegisterPresenter();
        }

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter(AndroidViewAssemblies);

        /// <summary>Registers the presenter as IMvxAndroidViewPresenter; the navigation service resolves it at each call.</summary>
        protected virtual void RegisterPresenter()
        {
            Mvx.IoCProvider.RegisterSingleton(CreateViewPresenter());
            Mvx.IoCProvider.RegisterType<IMvxViewPresenter>(() => Mvx.IoCProvider.Resolve<IMvxAndroidViewPresenter>());
        }
    }

    public abstract class MvxAndroidSetup<TApplication> : MvxAndroidSetup where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp() => Mvx.IoCProvider.IoCConstruct<TApplication>();

        protected override IEnumerable<Assembly> ValueConverterAssemblies
            => base.ValueConverterAssemblies.Concat(new[] { typeof(TApplication).Assembly });
    }

    /// <summary>The one set-up of the process, created from the type MvxAndroidApplication names.</summary>
    public class MvxAndroidSetupSingleton
    {
        static MvxAndroidSetupSingleton instance;
        static readonly object gate = new object();

        /// <summary>Set by MvxAndroidApplication; otherwise the first MvxAndroidSetup subclass of the app's assembly.</summary>
        public static Type SetupType { get; set; }

        public MvxAndroidSetup Setup { get; private set; }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (gate)
            {
                if (instance == null)
                {
                    var type = SetupType ?? FindSetupType(applicationContext);
                    instance = new MvxAndroidSetupSingleton { Setup = (MvxAndroidSetup)Activator.CreateInstance(type) };
                }
                return instance;
            }
        }

        public void EnsureInitialized() => Setup.Initialize();

        /// <summary>For the device: forgets the set-up, the live activities and the scanner screen (a new app start in this process).</summary>
        public static void Reset()
        {
            lock (gate)
                instance = null;
            SetupType = null;
            Views.MvxActivity.ResetLive();
            ZXing.Mobile.MobileBarcodeScanner.Showing?.Cancel();
        }

        static Type FindSetupType(Context context)
        {
            var assemblies = new[] { Application.Context?.GetType().Assembly, context?.GetType().Assembly }.Where(a => a != null);
            return assemblies.SelectMany(a => a.GetTypes())
                       .FirstOrDefault(t => !t.IsAbstract && typeof(MvxAndroidSetup).IsAssignableFrom(t))
                   ?? throw new InvalidOperationException("No MvxAndroidSetup found");
        }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    using MvvmCross.Platforms.Android.Core;

    public abstract class MvxAndroidApplication : Application
    {
        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>The app's Application: names its set-up, which the splash screen (or the first activity) runs.</summary>
    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : MvxAndroidApplication
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        protected MvxAndroidApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            MvxAndroidSetupSingleton.SetupType = typeof(TMvxAndroidSetup);
        }
    }
}
