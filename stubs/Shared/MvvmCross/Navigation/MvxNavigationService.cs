// Stand-in for MvvmCross's navigation service (MvvmCross.Navigation.MvxNavigationService): loads
// the view model through the app's locator and asks the registered IMvxViewPresenter to show or
// close its view, on the main thread.
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Base;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Navigation
{
    public class MvxNavigationService : IMvxNavigationService
    {
        static IMvxViewPresenter Presenter => Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        static IMvxViewModelLocator Locator(MvxViewModelRequest request)
            => Mvx.IoCProvider.Resolve<IMvxApplication>().FindViewModelLocator(request);

        public Task Navigate<TViewModel>(IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel
            => Navigate(typeof(TViewModel), presentationBundle, cancellationToken);

        /// <summary>
        /// The presentation bundle and cancellation token are ignored, unlike MvvmCross, which
        /// carries the bundle's data on the request to the presenter.
        /// </summary>
        public async Task Navigate(Type viewModelType, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
        {
            var request = new MvxViewModelRequest(viewModelType);
            request.ViewModelInstance = Locator(request).Load(viewModelType, null, null, null);
            await Show(request);
        }

        public async Task Navigate<TViewModel, TParameter>(TParameter param, IMvxBundle presentationBundle = null, CancellationToken cancellationToken = default)
            where TViewModel : IMvxViewModel<TParameter>
        {
            var request = new MvxViewModelRequest(typeof(TViewModel)) { Parameter = param };
            request.ViewModelInstance = Locator(request).Load(typeof(TViewModel), param, null, null, null);
            await Show(request);
        }

        public Task<bool> Close(IMvxViewModel viewModel, CancellationToken cancellationToken = default)
            => MvxMainThread.RunAsync(() => Presenter.Close(viewModel));

        static Task<bool> Show(MvxViewModelRequest request)
            => MvxMainThread.RunAsync(() => Presenter.Show(request));
    }
}
