/*
 * Base for the app's MvvmCross view models. It resolves dialogs, REST services, repositories and
 * translations from the IoC container, applies per-class property values from
 * SettingsWrapper.ViewModelFeatures by reflection, and exposes navigation, a loading counter and
 * connectivity state. When a view appears, every screen except the three login screens refreshes
 * shops through the connector service. If no shops come back, it clears tokens and stored sell-out
 * data and navigates to LoginViewModel. The generic subclass adds overridable Prepare and
 * Initialize hooks for a navigation parameter.
 */
using Acr.UserDialogs;
using I18NPortable;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json.Linq;
using Refit;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Interfaces;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace SellOutApp.Core.ViewModels.Base
{
    /// <summary>
    /// View model base that will be extended by all view models in the application
    /// </summary>
    public abstract class BaseApplicationMvxViewModel : MvxViewModel, Interfaces.IBaseApplicationMvxViewModel
    {
        /// <summary>
        /// Static, so constructing any derived view model replaces the one client shared by all
        /// instances with a fresh resolve.
        /// </summary>
        private static IRmisRestClient restClient;

        /// <summary>
        /// Mvx navigation service
        /// </summary>
        private readonly IMvxNavigationService navigationService;

        protected readonly IUserDialogs UserDialogs;

        private IConnectivity connectivity;

        private IRmisRestService restService;

        private readonly IKonnectorRestService konnectorRestService;
        
        private readonly ITokenRepository tokenRepository;
        
        private readonly ISellOutDataRepository sellOutDataRepository;

        private readonly II18N translationHelper;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        protected BaseApplicationMvxViewModel(IMvxNavigationService navigationService)
        {
            this.navigationService = navigationService;
            UserDialogs = Mvx.IoCProvider.Resolve<IUserDialogs>();
            restClient = Mvx.IoCProvider.Resolve<IRmisRestClient>();
            konnectorRestService = Mvx.IoCProvider.Resolve<IKonnectorRestService>();
            tokenRepository = Mvx.IoCProvider.Resolve<ITokenRepository>();
            sellOutDataRepository = Mvx.IoCProvider.Resolve<ISellOutDataRepository>();
            translationHelper = Mvx.IoCProvider.Resolve<II18N>();
            // Keys are the concrete class name from GetType().Name; this runs inside the base
            // constructor, so a derived constructor body that sets the same property overwrites
            // the configured value.
            if (SettingsWrapper.ViewModelFeatures.TryGetValue(this.GetType().Name, out JObject props) && props != null)
            {
                // Each JSON property whose name matches a public property is converted to that
                // property's type and assigned. For unmatched names the ?. short-circuits the
                // whole call, including the second GetProperty.
                props.Properties().ToList().ForEach(x => this.GetType().GetProperty(x.Name)?.SetValue(this, x.Value.ToObject(this.GetType().GetProperty(x.Name).PropertyType)));
            }

            // Going through the Connectivity property resolves the service here, which also fills
            // the connectivity field that IsConnected reads directly.
            Connectivity.ConnectivityChanged += (s, e) =>
            {
                RaisePropertyChanged(nameof(IsConnected));
            };
        }

        /// <summary>
        /// Retrieves the active instance of the RmisRestService from IoC. Do not overwrite or dispose this instance!
        /// </summary>
        protected IRmisRestService RefitRestService => restService ?? (restService = CreateRestService());

        /// <summary>
        /// Strings and translations of the application
        /// Can actually be found in the locale folder
        /// </summary>
        public II18N Strings => translationHelper;

        /// <summary>
        /// Indicates whether we're loading or not. 
        /// </summary>
        int activeOperationCount = 0;
        /// <summary>
        /// Counts overlapping operations rather than storing a flag: each true increments and each
        /// false decrements. For example, true, true, false leaves the count at 1 and IsLoading
        /// true. PropertyChanged fires only when the count crosses zero.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return activeOperationCount > 0;
            }
            set
            {
                var currentValue = IsLoading;

                if(value)
                {
                    ++activeOperationCount;
                } else
                {
                    --activeOperationCount;
                }

                // Clamps a surplus false at zero, so a following true still turns IsLoading on.
                if (activeOperationCount < 0)
                {
                    //this should never happen
                    activeOperationCount = 0; 
                }

                if(IsLoading != currentValue)
                {
                    RaisePropertyChanged(nameof(IsLoading));
                }

                
            }
        }

        /// <summary>
        /// Resolved on first use and cached; the virtual factory lets a subclass supply another
        /// IConnectivity.
        /// </summary>
        public IConnectivity Connectivity => connectivity ?? (connectivity = CreateConnectivityService());

        public virtual IConnectivity CreateConnectivityService()
        {
            return Mvx.IoCProvider.Resolve<IConnectivity>();
        }

        /// <summary>
        /// True only for NetworkAccess.Internet, so local or constrained access counts as
        /// disconnected.
        /// </summary>
        public bool IsConnected => connectivity.NetworkAccess == NetworkAccess.Internet;

        protected void ConnectivityService_PropertyChanged(object sender, ConnectivityChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(IsConnected));
        }

        /// <summary>
        /// Close current view
        /// </summary>
        public IMvxAsyncCommand CloseCommand => new MvxAsyncCommand(async () => await Close());

        /// <summary>
        /// Navigate to another viewModel
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <returns></returns>
        public async Task Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            await navigationService.Navigate<TViewModel>();
        }

        /// <summary>
        /// Navigate to another viewModel with parameters
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <typeparam name="TParameter"></typeparam>
        /// <param name="param"></param>
        /// <returns></returns>
        public async Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter> where TParameter : class
        {
            // Hides any loading dialog before navigating with a parameter; the parameterless
            // overload does not.
            UserDialogs.HideLoading();
            await navigationService.Navigate<TViewModel, TParameter>(param);
        }

        /// <summary>
        /// Close current view
        /// </summary>
        /// <returns></returns>
        public async Task Close()
        {
            await navigationService.Close(this);
        }

        /// <summary>
        /// Builds a Refit implementation of IRmisRestService over the shared client's HttpClient;
        /// RefitRestService calls this once per view model and caches the result.
        /// </summary>
        public virtual IRmisRestService CreateRestService()
        {
            return RestService.For<IRmisRestService>(restClient?.Client);
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            // The login screens are exempt, so they never run the shop check or the logout.
            var shouldLogout = !(this is LoginViewModel || this is ScanLoginViewModel || this is LoginFormViewModel);
            if (shouldLogout)
            {
                var shops = await konnectorRestService.UpdateShops();
                // A null or empty shop list both count as no shops and force the logout.
                shouldLogout = !(shops?.Any() ?? false);
            }

            if (shouldLogout)
            {
                // Tokens and stored sell-out data are removed before navigating, so the login
                // screen starts with no saved session or records.
                tokenRepository.ClearAllTokens();
                await sellOutDataRepository.DeleteAll();
                await this.Navigate<LoginViewModel>();
            }
        }
    }


    /// <summary>
    /// Base application view model with parameters when navigating
    /// </summary>
    /// <typeparam name="TInitParams"></typeparam>
    public abstract class BaseApplicationMvxViewModel<TInitParams> : BaseApplicationMvxViewModel, IMvxViewModel<TInitParams> where TInitParams : class
    {
        protected BaseApplicationMvxViewModel(IMvxNavigationService navigationService) : base(navigationService)
        { }

        public virtual void Prepare(TInitParams parameter)
        {
        }

        /// <summary>
        /// Returns an already completed task, so subclasses override only the hooks they need.
        /// </summary>
        public virtual Task Initialize(TInitParams parameter)
        {
            return Task.FromResult(true);
        }
    }
}
