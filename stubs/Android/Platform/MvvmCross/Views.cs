// Stand-in for MvvmCross's Android views: MvxActivity(<TViewModel>), MvxSplashScreenActivity,
// MvxFragment(<TViewModel>) and IMvxAndroidCurrentTopActivity. An activity takes the view model the
// presenter loaded (a key in its Intent), inflates its layout with bindings, and tells the view
// model about its lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android
{
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>The device's current activity, else the MvxActivity resumed last.</summary>
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => ActivityHost.Current?.CurrentActivity ?? Views.MvxActivity.LastResumed;
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    public class MvxActivity : Activity, IMvxBindingContextOwner
    {
        static readonly List<MvxActivity> live = new List<MvxActivity>();
        IMvxViewModel viewModel;

        /// <summary>The root view of the content, set by SetContentView.</summary>
        protected View _view;

        internal static MvxActivity LastResumed { get; private set; }

        /// <summary>The activities created and not yet destroyed.</summary>
        public static IReadOnlyList<MvxActivity> Live { get { lock (live) return live.ToList(); } }

        internal static void ResetLive()
        {
            lock (live)
                live.Clear();
            LastResumed = null;
        }

        public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

        public IMvxViewModel ViewModel
        {
            get => viewModel;
            set
            {
                viewModel = value;
                BindingContext.DataContext = value;
            }
        }

        /// <summary>The view model type this activity shows (null: none).</summary>
        protected virtual Type ViewModelType => null;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            lock (live)
                live.Add(this);
            if (ViewModel == null)
                ViewModel = LoadViewModel();
            ViewModel?.ViewCreated();
        }

        /// <summary>The presenter's loaded view model; an activity started without one loads its own through the app's locator.</summary>
        IMvxViewModel LoadViewModel()
        {
            var request = MvxAndroidViewPresenter.TakeRequest(Intent?.GetStringExtra(MvxAndroidViewPresenter.RequestKeyExtra));
            if (request?.ViewModelInstance != null)
                return request.ViewModelInstance;
            if (ViewModelType == null)
                return null;
            request = new MvxViewModelRequest(ViewModelType);
            return Mvx.IoCProvider.Resolve<IMvxApplication>().FindViewModelLocator(request).Load(ViewModelType, null, null, null);
        }

        public override void SetContentView(int layoutResID) => SetContentView(this.BindingInflate(layoutResID, null));

        public override void SetContentView(View view)
        {
            base.SetContentView(view);
            _view = view;
        }

        protected override void OnResume()
        {
            base.OnResume();
            LastResumed = this;
            ViewModel?.ViewAppearing();
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
            ViewModel?.ViewDisappeared();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(IsFinishing);
            BindingContext.ClearAllBindings();
            lock (live)
                live.Remove(this);
            if (LastResumed == this)
                LastResumed = null;
        }
    }

    public class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }

        protected override Type ViewModelType => typeof(TViewModel);
    }

    /// <summary>The launcher screen: runs the set-up, shows its layout, then starts the app (its first view model).</summary>
    public class MvxSplashScreenActivity : MvxActivity
    {
        public const int NoContent = 0;
        readonly int resourceId;
        bool started;

        public MvxSplashScreenActivity(int resourceId = NoContent)
        {
            this.resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            if (resourceId != NoContent)
                SetContentView(resourceId);
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (started)
                return;
            started = true;
            // A splash shown again (the app launched anew) starts the app again.
            var appStart = Mvx.IoCProvider.Resolve<IMvxAppStart>();
            if (appStart.IsStarted)
                appStart.ResetStart();
            appStart.Start();
        }
    }
}
