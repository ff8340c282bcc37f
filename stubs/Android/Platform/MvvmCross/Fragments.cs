// Stand-in for MvvmCross's Android fragments (MvvmCross.Platforms.Android.Views.Fragments):
// MvxFragment(<TViewModel>), a fragment that owns a binding context whose source is its view model.
using Android.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    public class MvxFragment : Fragment, IMvxBindingContextOwner
    {
        IMvxViewModel viewModel;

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
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
