/*
 * Builds the settings screen as one flat list of items: a user info row, four action rows, and one
 * row per shop whose brand code is in the authorized set. Initialize loads the device token first,
 * because the user email and the shop requests read it, and then builds the list. Shops are
 * fetched from the remote service and stored in the shop repository, or read back from that
 * repository when the fetch throws. Unpairing starts from a confirmation sheet, calls the remote
 * unpair, forgets the shop locally, and then either rebuilds the list or clears tokens and returns
 * to login when no authorized shop is left. Each command is created on first access and reused
 * after that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.Services.Konnector.DTO;
using SellOutApp.Core.ViewModels.Base;
using SellOutApp.Core.ViewModels.Items;
using Xamarin.Essentials;

namespace SellOutApp.Core.ViewModels
{
    public class SettingsViewModel
        : BaseApplicationMvxViewModel<ShopUserData>
    {
        /// <summary>
        /// Set only in Initialize, so UserEmail and UpdateShops depend on Initialize having run
        /// first.
        /// </summary>
        private DeviceTokenDTO _deviceToken;
        private readonly ISellOutDataRepository _sellOutDataRepository;
        private readonly ITokenRepository _tokenRepository;
        private readonly IShopRepository _shopRepository;
        private readonly IUserDialogs _userDialogs;
        private readonly IKonnectorRestService _konnectorRestService;
        private IMvxCommand clearSelloutsHistoryCommand;
        private IMvxCommand pairAdditionalPOSCommand;
        private IMvxCommand showTermsOfUseCommand;
        private IMvxCommand showPrivacyNoticeCommand;
        private IMvxAsyncCommand<Shop> unpairShopCommand;
        private IMvxCommand<Shop> showUnpairChoiceCommand;
        public string Version => SettingsWrapper.Version;


        /// <summary>
        /// Resolved from the IoC container on every read instead of being injected through the
        /// constructor.
        /// </summary>
        public string DeviceID => Mvx.IoCProvider.Resolve<IDeviceIdService>().DeviceId;

        private string UserName => SettingsWrapper.SellerName;
        private string UserEmail => _deviceToken.Email;
        public List<ISettingItem> SectionViewModels { get; private set; }
        public int NumberOfSections => SectionKeys.Count;
        /// <summary>
        /// Distinct runtime types of the items, in order of first appearance; for example, a user
        /// info item, four settings items and two shop items give three keys. This is null until
        /// the list has been built.
        /// </summary>
        public IList<Type> SectionKeys => SectionViewModels?
            .ToLookup(x => x.GetType())
            .Select(g => g.Key)
            .ToList();

        public IMvxCommand ClearSelloutsHistoryCommand => clearSelloutsHistoryCommand 
            ?? (clearSelloutsHistoryCommand = new MvxCommand(ClearSelloutsHistory));
        public IMvxCommand PairAdditionalPOSCommand => pairAdditionalPOSCommand 
            ?? (pairAdditionalPOSCommand = new MvxAsyncCommand(Navigate<ScanLoginViewModel>));
        public IMvxCommand ShowTermsOfUseCommand => showTermsOfUseCommand 
            ?? (showTermsOfUseCommand = new MvxAsyncCommand(async () => 
                await Browser.OpenAsync("https://legal.example/terms-of-use")));
        public IMvxCommand ShowPrivacyNoticeCommand => showPrivacyNoticeCommand 
            ?? (showPrivacyNoticeCommand = new MvxAsyncCommand(async () => 
                await Browser.OpenAsync("https://legal.example/privacy-notice")));
        /// <summary>
        /// Private; it is reached only through the destructive option of the sheet in
        /// ShowUnpairChoice.
        /// </summary>
        private IMvxAsyncCommand<Shop> UnpairShopCommand => unpairShopCommand 
            ?? (unpairShopCommand = new MvxAsyncCommand<Shop>(UnpairShop));
        public IMvxCommand<Shop> ShowUnpairChoiceCommand => showUnpairChoiceCommand 
            ?? (showUnpairChoiceCommand = new MvxCommand<Shop>((s) => ShowUnpairChoice(s)));

        public SettingsViewModel(
            ISellOutDataRepository sellOutDataRepository,
            ITokenRepository tokenRepository,
            IShopRepository shopRepository,
            IUserDialogs userDialogs,
            IKonnectorRestService konnectorRestService,
            IMvxNavigationService navigationService) : base(navigationService)
        {
            _sellOutDataRepository = sellOutDataRepository;
            _tokenRepository = tokenRepository;
            _shopRepository = shopRepository;
            _userDialogs = userDialogs;
            _konnectorRestService = konnectorRestService;
        }

        /// <summary>
        /// Groups by exact runtime type, so a subclass forms its own group, and it returns that
        /// group's items in list order.
        /// </summary>
        public IList<ISettingItem> SectionValues(Type type)
        {
            var groupedShops = SectionViewModels?.ToLookup(x => x.GetType()); 
            return groupedShops.Where(g => g.Key == type).FirstOrDefault().ToList();
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Must come before InitializeListObjects, which reads UserEmail from this token.
            _deviceToken = _tokenRepository.GetDeviceToken();
            await InitializeListObjects();
        }

        private async Task InitializeListObjects()
        {
            // A new list is assigned on every call, so a rebuild after an unpair starts from
            // scratch instead of appending.
            SectionViewModels = new List<ISettingItem>()
            {
                new SettingsUserInfoItemViewModel(UserName, UserEmail),
                new SettingsItemViewModel(Utils.Translate("Settings.ClearHistory"), ClearSelloutsHistoryCommand),
                new SettingsItemViewModel(Utils.Translate("Settings.PairPOS"), PairAdditionalPOSCommand),
                new SettingsItemViewModel(Utils.Translate("Settings.TermsOfUse"), ShowTermsOfUseCommand),
                new SettingsItemViewModel(Utils.Translate("Settings.PrivacyNotice"), ShowPrivacyNoticeCommand)
            };
            
            // Shops with a null brand, or null shops, pass a null code to Contains.
            foreach(var shop in (await UpdateShops()).Where(s => SettingsWrapper.BrandCodesAuthorized.Contains(s?.Brand?.Code)))
                SectionViewModels.Add(new SettingsShopItemViewModel(this, shop));
            // The list is replaced wholesale behind a private setter that raises nothing, so the
            // binding has to be told here.
            await RaisePropertyChanged("SectionViewModels");
        } 

        private async Task<IEnumerable<Shop>> UpdateShops()
        {
            try
            {
                // The finally block resets this flag on both the success path and the fallback
                // path.
                IsLoading = true;
                var searchGuidResult = (await _konnectorRestService.GetShops(_deviceToken.Id, SettingsWrapper.BrandCodesAuthorized.ToList())).ReadAs<List<SearchGuidResultDTO>>();

                // Each result is converted with Converter.ToShop and then ordered by ShopMasterId,
                // and by brand code within equal ids.
                var shops = searchGuidResult.Result
                    .Select(s => Converter.ToShop(s))
                    .OrderBy(s => s.ShopMasterId)
                    .ThenBy(s => s.Brand.Code);

                await _shopRepository.Update(shops);
                return shops;
            }
            catch (Exception)
            {
                // Any exception from the request, the parsing or the repository update falls back
                // to the shops already stored.
                return _shopRepository.GetShops();
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void ClearSelloutsHistory()
        {
            // The destructive option deletes only records with SyncStatus.Sent, and Cancel leaves
            // the history untouched.
            _userDialogs.ActionSheet(new ActionSheetConfig()
            {
                UseBottomSheet = true,
                Cancel = new ActionSheetOption(Utils.Translate("Global.Cancel")),
                Title = Utils.Translate("Settings.ClearHistoryPrompt"),
                Destructive = new ActionSheetOption(Utils.Translate("Settings.ClearHistoryAction"),
                     async () => await _sellOutDataRepository.DeleteAll(SyncStatus.Sent))
            });
        }

        public async Task UnpairShop(Shop shop)
        {
            HttpResponseMessage httpResponse = null;
            try
            {
                IsLoading = true;
                // Reads the token again from the repository rather than using the cached
                // _deviceToken field.
                var device = _tokenRepository.GetDeviceToken();
                httpResponse = await _konnectorRestService.UnpairDevice(device.Id, shop.Id);
            }
            catch (Exception)
            {
                // When the call throws, httpResponse stays null, so the finally block skips
                // forgetting the shop and the list keeps it.
                UserDialogs.Alert(Utils.Translate("Global.ServiceUnavailable"));
            }
            finally
            {
                IsLoading = false;
                // Any response, even a failing status after its alert, leads to the shop being
                // forgotten locally.
                if (httpResponse != null)
                {
                    if (!httpResponse.IsSuccessStatusCode)
                    {
                        // A 410 status maps to the already-unpaired text, 500 and 400 both map to
                        // the internal server error text, and every other failing status maps to
                        // the generic error.
                        var error = httpResponse.StatusCode == HttpStatusCode.Gone ? Utils.Translate("Settings.AlreadyUnpaired")
                            : httpResponse.StatusCode == HttpStatusCode.InternalServerError ? Utils.Translate("Global.InternalServerError")
                            : httpResponse.StatusCode == HttpStatusCode.BadRequest ? Utils.Translate("Global.InternalServerError")
                            : Utils.Translate("Global.Error");
                        UserDialogs.Alert(error);
                    }

                    await _shopRepository.Forget(shop);
                    // Counts only stored shops with an authorized brand code; when none remain,
                    // tokens are cleared and the user is sent to login, and otherwise the list is
                    // rebuilt.
                    if (_shopRepository.GetShops().Where(s => SettingsWrapper.BrandCodesAuthorized.Contains(s?.Brand?.Code)).Count() == 0)
                    {
                        _tokenRepository.ClearAllTokens();
                        await Navigate<LoginViewModel>();
                    }
                    else
                        await InitializeListObjects();
                }
            }
        }

        private void ShowUnpairChoice(Shop shop)
        {
            // The title is formatted with the shop name, and confirming runs UnpairShopCommand
            // with that same shop.
            _userDialogs.ActionSheet(new ActionSheetConfig()
            {
                UseBottomSheet = true,
                Cancel = new ActionSheetOption(Utils.Translate("Global.Cancel")),
                Title = Utils.Translate("Settings.UnpairPrompt", shop.Name),
                Destructive = new ActionSheetOption(Utils.Translate("Settings.UnpairAction"),
                    async () => await UnpairShopCommand.ExecuteAsync(shop))
            });
        }
    }
}
