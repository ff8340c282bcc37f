/*
 * Base activity for MvvmCross screens that makes sure the MvvmCross setup is initialized, then
 * runs the base creation and inflates the layout id each subclass supplies. The two-parameter
 * variant adds no members and only requires a view model that takes TInitParams.
 */
using Android.OS;
using MvvmCross;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;
using SellOutApp.Core.ViewModels.Base;

namespace SellOutApp.Droid.Activities.Base
{
    public abstract class BaseApplicationMvxFragmentActivity<TViewModel> : MvxActivity<TViewModel> where TViewModel : BaseApplicationMvxViewModel
    {
        public abstract int LayoutId { get; }

        protected override void OnCreate(Bundle bundle)
        {
            // Runs before base.OnCreate so that setup is complete before the base activity's own
            // creation logic runs.
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            SetContentView(LayoutId);
        }
    }

    public abstract class BaseApplicationMvxFragmentActivity<TViewModel, TInitParams> : BaseApplicationMvxFragmentActivity<TViewModel> where TViewModel : BaseApplicationMvxViewModel<TInitParams> where TInitParams : class
    {
    }
}
