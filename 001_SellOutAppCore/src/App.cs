using I18NPortable;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Barcode;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.Services.Interfaces.Barcode;
using SellOutApp.Core.Services.Theme;
using SellOutApp.Core.Services.Vibration;
using SellOutApp.Core.ViewModels;
using SellOutApp.Core.ViewModels.Locator;
using System;
using System.Threading.Tasks;
using Unleash;
using Unleash.Strategies;
using Xamarin.Essentials;
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;

namespace SellOutApp.Core
{
    public class App : MvxApplication
    {
        void ConfigureIoC()
        {
            Mvx.IoCProvider.RegisterType<II18N, TranslationHelper>();

            Mvx.IoCProvider.RegisterSingleton<ISettingsService>(new SettingsService(Mvx.IoCProvider.Resolve<ILocalFileService>(), Mvx.IoCProvider.Resolve<System.IO.Abstractions.IFileSystem>(), "appConfiguration.json",
#if USE_UAT_SERVERS
            true
#else
            false
#endif
            ));
            Mvx.IoCProvider.RegisterSingleton<IThemeService>(new ThemeService(SettingsWrapper.LaunchBrandCode));

            Mvx.IoCProvider.RegisterType<IRmisRestClient, RmisRestClient>();
            Mvx.IoCProvider.RegisterType<IKonnectorRestClient, Services.Konnector.KonnectorRestClient>();
            Mvx.IoCProvider.RegisterType<IKonnectorRestService, Services.Konnector.KonnectorRestService>();
            Mvx.IoCProvider.RegisterType<IBarcodeScannerService, BarcodeScannerService>();
            Mvx.IoCProvider.RegisterType<IVibrateService, VibrateService>();

            Mvx.IoCProvider.RegisterSingleton<IStorageRepository>(StorageRepository.Current);
            Mvx.IoCProvider.RegisterType<ISellOutDataRepository, SellOutDataRepository>();
            Mvx.IoCProvider.RegisterType<IShopRepository, ShopRepository>();
            Mvx.IoCProvider.RegisterType<ITokenRepository, TokenRepository>();

            Mvx.IoCProvider.RegisterType<IConnectivity, ConnectivityImplementation>();
            Mvx.IoCProvider.RegisterType<IDeviceInfo, DeviceInfoImplementation>();
            Mvx.IoCProvider.RegisterType<IGeolocation, GeolocationImplementation>();
            Mvx.IoCProvider.RegisterType<IEmail, EmailImplementation>();
            Mvx.IoCProvider.RegisterType<IPermissions, PermissionsImplementation>();
            Mvx.IoCProvider.RegisterType<IFileSystem, FileSystemImplementation>();
            Mvx.IoCProvider.RegisterType<IUnleashContextProvider, FeatureToggleContextProvider>();


            Mvx.IoCProvider.RegisterSingleton<IUnleash>(() =>
            {
                var context = Mvx.IoCProvider.Resolve<IUnleashContextProvider>();
                return new DefaultUnleash(new UnleashSettings()
                {
                    AppName = "SellOutApp",
                    UnleashApi = new Uri("https://features-toggle.example"),
                    SendMetricsInterval = TimeSpan.FromMinutes(5),
                    UnleashContextProvider = context
                }, new DefaultStrategy(), new UserWithIdStrategy(), new GradualRolloutUserIdStrategy(), new GradualRolloutRandomStrategy(), new ApplicationHostnameStrategy(),
            new GradualRolloutSessionIdStrategy(), new RemoteAddressStrategy(), new VersionStrategy());
            });
        }

        public override void Initialize()
        {
            base.Initialize();

            ConfigureIoC();

            //__________App START logic__________
            RegisterCustomAppStart<CustomAppStart>();
        }

        protected override IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new WarrantyViewModelLocator();
        }
    }

    class CustomAppStart : MvxAppStart
    {
        private readonly IMvxNavigationService navigationService;
        private readonly ITokenRepository tokenRepository;

        public CustomAppStart(IMvxApplication application,
                            IMvxNavigationService navigationService,
            ITokenRepository tokenRepository)
            : base(application, navigationService)
        {
            this.navigationService = navigationService;
            this.tokenRepository = tokenRepository;
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            if (tokenRepository.GetToken() == null)
            {
                await navigationService.Navigate<LoginViewModel>();
            }
            else
            {
                await navigationService.Navigate<HomeViewModel>();
            }
        }
    }
}
