// Stand-in for MvvmCross's navigation service interface (MvvmCross.Navigation).
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel;

        Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>;

        Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default);

        Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default);
    }
}
