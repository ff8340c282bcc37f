/*
 * Base for fragments bound to an application view model. The view comes from the layout each
 * subclass names in FragmentId, inflated through MvvmCross binding so bindings in that layout
 * attach to ViewModel. The two-parameter form only narrows the view model to one with an init
 * parameter type.
 */
using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using SellOutApp.Core.ViewModels.Base;

namespace SellOutApp.Droid.Fragments.Base
{
    public abstract class BaseMvxFragment<TViewModel, TInitParams> : BaseMvxFragment<TViewModel>
        where TViewModel : BaseApplicationMvxViewModel<TInitParams>
        where TInitParams : class
    {
    }

    public abstract class BaseMvxFragment<TViewModel> : MvxFragment<TViewModel>
        where TViewModel : BaseApplicationMvxViewModel
    {
        protected abstract int FragmentId { get; }

        public Activity ParentActivity => Activity;

        public TViewModel ViewModel
        {
            get => base.ViewModel;
            set => base.ViewModel = value;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The view from base.OnCreateView is discarded; the layout is inflated with a null
            // root, so it is not attached here.
            return this.BindingInflate(FragmentId, null);
        }
    }
}
