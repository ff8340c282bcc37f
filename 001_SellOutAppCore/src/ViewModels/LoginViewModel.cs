/*
 * Entry login screen whose only action navigates to ScanLoginViewModel through a command created
 * on first read and reused afterwards.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SellOutApp.Core.ViewModels.Base;

namespace SellOutApp.Core.ViewModels
{
    public class LoginViewModel : BaseApplicationMvxViewModel
    {
        public LoginViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        private IMvxAsyncCommand _loginCommand;
        public IMvxAsyncCommand LoginCommand => _loginCommand ?? (_loginCommand = new MvxAsyncCommand(async () => await Navigate<ScanLoginViewModel>()));

    }
}
