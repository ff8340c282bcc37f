/*
 * Collects the context of a sale (shop, sales and warranty dates, seller name, client nationality,
 * return flag) and packs it into a ShopUserData that is passed to the scan, warranty-check or
 * summary screens. Initialize must run before any command, because it loads the device token that
 * the commands and the seller-name fallback dereference, and it sets the dates and defaults.
 * Setting SalesDate overwrites WarrantyDate and raises change notifications for the date bounds
 * and date strings that derive from it. A scan first checks camera permission and then routes by
 * scan type to one of three scan view models.
 */
using Acr.UserDialogs;
using DoLess.Commands;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Konnector.DTO;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.ViewModels.Parameters;
using System.Net.Http;
using SellOutApp.Core.ViewModels.Base;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using Microsoft.AppCenter.Crashes;

namespace SellOutApp.Core.ViewModels
{
    public class HomeViewModel : BaseApplicationMvxViewModel
    {
        private readonly ISellOutDataRepository sellOutDataRepository;
        private readonly IShopRepository shopRepository;
        private readonly ITokenRepository tokenRepository;
        private readonly IUserDialogs userDialogs;
        private readonly IDeviceInfo deviceInfo;
        private readonly IDeviceIdService deviceIdService;
        private readonly IPermissions permissions;
        private string clientNationality;
        /// <summary>
        /// Stays null until Initialize runs; every command and GetSellerName read its members.
        /// </summary>
        private DeviceTokenDTO deviceToken;
        /// <summary>
        /// Holds the chosen day; the SalesDate getter throws away the stored time of day.
        /// </summary>
        private DateTime salesDate;
        private string sellerName;
        private DateTime? warrantyDate;

        public HomeViewModel(IMvxNavigationService navigationService, ISellOutDataRepository sellOutDataRepository, IShopRepository shopRepository,
                             ITokenRepository tokenRepository, IUserDialogs userDialogs, IDeviceInfo deviceInfo,
                             IDeviceIdService deviceIdService, IPermissions permissions)
            : base(navigationService)
        {
            this.sellOutDataRepository = sellOutDataRepository;
            this.shopRepository = shopRepository;
            this.tokenRepository = tokenRepository;
            this.userDialogs = userDialogs;
            this.deviceInfo = deviceInfo;
            this.deviceIdService = deviceIdService;
            this.permissions = permissions;
        }

        public DateTime MaxSelloutDateTime => SettingsWrapper.MaxSelloutDateTime;

        public DateTime MinSelloutDateTime => SettingsWrapper.MinSelloutDateTime;

        /// <summary>
        /// For Dorvera the upper warranty bound depends on the chosen sales date; other brands use
        /// a fixed bound.
        /// </summary>
        public DateTime MaxWarrantyDateTime => SettingsWrapper.Brand == Brand.Dorvera ? SettingsWrapper.MaxWarrantyDateTime(SalesDate) : SettingsWrapper.MaxWarrantyDateTime();

        /// <summary>
        /// The lower bound is the earlier of the configured minimum and SalesDate, so a sales date
        /// before that minimum still falls inside the picker range; with the minimum on day 10 and
        /// a sales date on day 8, the bound is day 8.
        /// </summary>
        public DateTime MinWarrantyDateTime => SettingsWrapper.MinWarrantyDateTime > SalesDate ? SalesDate : SettingsWrapper.MinWarrantyDateTime;

        public IMvxAsyncCommand ScanCard
        {
            get
            {
                // Every read of the property builds a new command. The null canExecute leaves it
                // always enabled, and false stops that instance from running twice at once.
                return new MvxAsyncCommand(async () =>
                {
                    // The payload is a snapshot taken when the command runs. The nationality goes
                    // through ReverseTranslate before it is sent, and null stays null.
                    var shopUserData = new ShopUserData
                    {
                        SelectedShop = this.SelectedShop,
                        SalesDateTime = this.SalesDate,
                        WarrantyDate = this.WarrantyDate,
                        DeviceName = this.DeviceName,
                        DeviceCode = this.deviceIdService.DeviceId,
                        DeviceTokenId = this.deviceToken.Id.ToString(),
                        SellOutIsReturn = this.IsSellOutReturn,
                        ClientNationality = this.ClientNationality is null ? null : MetadataHelper.ReverseTranslate(this.ClientNationality)
                    };

                    // With exactly one configured scan type, navigation is direct; otherwise the
                    // user picks from an action sheet. Every option's handler captures the same
                    // payload, and an empty configuration yields a sheet with only Cancel.
                    if (SettingsWrapper.ScanTypes.Length == 1)
                    {
                        await NavigateToScan(SettingsWrapper.ScanTypes[0], shopUserData);
                    }
                    else
                    {
                        this.userDialogs.ActionSheet(new ActionSheetConfig
                        {
                            UseBottomSheet = true,
                            Cancel = new ActionSheetOption(Utils.Translate("Global.Cancel"), null, null),
                            Title = Utils.Translate("Home.ScanTypePrompt"),
                            Options = SettingsWrapper.ScanTypes.Select(scanType => new ActionSheetOption(Utils.Translate($"Home.{scanType}"), async () => await NavigateToScan(scanType, shopUserData), null)).ToList()
                        });
                    }
                }, null, false);
            }
        }

        /// <summary>
        /// Builds the same payload as ScanCard but always uses the barcode scanner with the Check
        /// operation, ignoring the configured scan types.
        /// </summary>
        public IMvxAsyncCommand CheckWarranty
        {
            get
            {
                return new MvxAsyncCommand(async () =>
                {
                    var shopUserData = new ShopUserData
                    {
                        SelectedShop = this.SelectedShop,
                        SalesDateTime = this.SalesDate,
                        WarrantyDate = this.WarrantyDate,
                        DeviceName = this.DeviceName,
                        DeviceCode = this.deviceIdService.DeviceId,
                        DeviceTokenId = this.deviceToken.Id.ToString(),
                        SellOutIsReturn = this.IsSellOutReturn,
                        ClientNationality = this.ClientNationality is null ? null : MetadataHelper.ReverseTranslate(this.ClientNationality)
                    };

                    // This navigation parameter is used to execute check operation
                    await NavigateToScan(ScanType.Barcode, shopUserData, WarrantyOperation.Check);
                }, null, false);
            }
        }

        /// <summary>
        /// The permission is only checked, never requested here; when it is not granted the method
        /// shows an alert and stops before any navigation.
        /// </summary>
        private async Task NavigateToScan(ScanType scanType, ShopUserData shopUserData, WarrantyOperation operation = WarrantyOperation.Activation)
        {
            var cameraPermissionResult = await permissions.CheckStatusAsync<Permissions.Camera>();
            if (cameraPermissionResult != Xamarin.Essentials.PermissionStatus.Granted)
            {
                // Without Camera permission no scan is started; a popup is shown instead
                await UserDialogs.AlertAsync(Utils.Translate("Global.NoCameraPermissions"), Utils.Translate("Global.Error"));
                return;
            }
            var args = new ScanNavigationParameter() { ShopUserData = shopUserData, Operation = operation };
            // A scan type not listed below leads to no navigation at all.
            switch (scanType)
            {
                case ScanType.Barcode:
                    await this.Navigate<BarcodeScanViewModel, ScanNavigationParameter>(args);
                    break;
                case ScanType.Ocr:
                    await this.Navigate<ScanViewModel, ScanNavigationParameter>(args);
                    break;
                case ScanType.QRCode:
                    await this.Navigate<QRCodeScanViewModel, ScanNavigationParameter>(args);
                    break;
            }
        }

        /// <summary>
        /// Unlike the scan commands, this leaves SellOutIsReturn and ClientNationality unset in the
        /// payload.
        /// </summary>
        public IMvxCommand ShowSummary
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    var shopUserData = new ShopUserData
                    {
                        SelectedShop = this.SelectedShop,
                        SalesDateTime = this.SalesDate,
                        WarrantyDate = this.WarrantyDate,
                        DeviceName = this.DeviceName,
                        DeviceCode = this.deviceIdService.DeviceId,
                        DeviceTokenId = this.deviceToken.Id.ToString()
                    };

                    await Navigate<SummaryViewModel, ShopUserData>(shopUserData);
                });
            }
        }

        public IMvxCommand ViewSettingsCommand => new MvxCommand(async () => await ViewSettings());

        public bool CanScan => true;

        /// <summary>
        /// These flags are plain auto-properties that raise no change notification.
        /// </summary>
        public bool IsSellerNameVisible { get; set; }

        /// <summary>
        /// Initialize reads this flag to decide whether to preselect a nationality, so it has to be
        /// set before Initialize to have that effect.
        /// </summary>
        public bool IsClientNationalityVisible { get; set; }
        public bool IsDeviceNameVisible { get; set; }

        public bool IsScanTypeVisible { get; set; }

        public bool IsWarrantyDateVisible { get; set; }

        public bool IsWarrantyCheckVisible { get; set; }
        /// <summary>
        /// Copied into the scan and warranty-check payloads.
        /// </summary>
        public bool IsSellOutReturn { get; set; }

        public string DeviceName => deviceInfo.Name;

        /// <summary>
        /// A blank value falls back to the name built from the device token; for example FirstName
        /// "A" with LastName "Bc" gives "A B.", which the caps-only brand turns into "A B.". The
        /// result is also written to SettingsWrapper so that Initialize restores it next time.
        /// </summary>
        public string SellerName
        {
            get
            {
                if (!SellerNameCapsOnly) return sellerName;

                return sellerName.ToUpperInvariant();
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    value = GetSellerName(this.deviceToken);
                }

                value = SellerNameCapsOnly ? value.ToUpperInvariant() : value;
                SetProperty(ref sellerName, value);
                SettingsWrapper.SellerName = sellerName;
            }
        }

        /// <summary>
        /// A single brand check both disables editing and forces uppercase.
        /// </summary>
        public bool SellerNameFieldEnable => SettingsWrapper.Brand != Brand.Omega;
        public bool SellerNameCapsOnly => SettingsWrapper.Brand == Brand.Omega;

        public string ClientNationality { get => clientNationality; set { SetProperty(ref clientNationality, value); RaisePropertyChanged(nameof(clientNationality)); } }

        /// <summary>
        /// The selection lives in the shop repository, not here, so it is shared with anything else
        /// that reads shopRepository.Selected. ShopName is also raised because it derives from it.
        /// </summary>
        public Shop SelectedShop
        {
            get { return this.shopRepository.Selected; }
            set
            {
                this.shopRepository.Selected = value;
                RaisePropertyChanged(nameof(SelectedShop));
                RaisePropertyChanged(nameof(ShopName));
            }
        }

        public DateTime SalesDate
        {
            // Each read returns the stored day combined with the current clock time; a day stored
            // at midnight and read at 14:30 comes back as that day at 14:30.
            get { return salesDate.Date.Add(DateTime.Now.TimeOfDay); }
            set
            {
                SetProperty(ref salesDate, value);
                // Runs after SetProperty so the new day is copied. Any earlier warranty choice is
                // replaced, and the bounds that depend on SalesDate are then raised.
                WarrantyDate = salesDate;
                RaisePropertyChanged(nameof(SalesDateString));
                RaisePropertyChanged(nameof(MaxWarrantyDateTime));
                RaisePropertyChanged(nameof(MinWarrantyDateTime));
            }
        }

        public DateTime? WarrantyDate
        {
            // Null stays null; otherwise the same day-plus-current-time rule as SalesDate applies.
            get { return warrantyDate?.Date.Add(DateTime.Now.TimeOfDay); }
            set
            {
                SetProperty(ref warrantyDate, value);
                RaisePropertyChanged(nameof(WarrantyDateString));
            }
        }

        /// <summary>
        /// "D" is the current culture's long date pattern.
        /// </summary>
        public string SalesDateString => this.SalesDate.ToString("D");

        public string WarrantyDateString => this.WarrantyDate.HasValue ? this.WarrantyDate.Value.ToString("D") : "";

        public string ShopName => this.SelectedShop?.Name;

        /// <summary>
        /// Gets a filtered list of Shops that contains only one of the multi-brands shops
        /// </summary>
        public IEnumerable<Shop> BrandShops
        {
            get
            {
                // Each read queries the repository again and keeps only shops whose brand code is
                // authorized. For example, shops A and B with master 5, C with no master and D
                // with master 0 give one of A or B, plus C and D.
                var shops = shopRepository.GetShops().Where(s => SettingsWrapper.BrandCodesAuthorized.Contains(s.Brand.Code));

                // Get a list of shops that are multibrand, filtering only one of them for each ShopMasterId)
                var multiBrandShops = shops.Where(s => s.ShopMasterId != null && s.ShopMasterId != 0).GroupBy(shop => shop.ShopMasterId).Select(x => x.FirstOrDefault());

                // Add the multibrand shops filtered to the list of stand-alone shops
                var shopsFiltered = multiBrandShops.Concat(shops.Where(s => s.ShopMasterId == null || s.ShopMasterId == 0));

                // Sorted by name after the multi-brand and stand-alone sets are merged.
                return shopsFiltered.OrderBy(s => s.Name);
            }
        }

        /// <summary>
        /// Translated sale and return labels; these are separate from SettingsWrapper.ScanTypes,
        /// which drives the scanner choice.
        /// </summary>
        public IEnumerable<string> ScanTypes =>
        new List<string>
        {
            Utils.Translate("Home.TypeSale"),
            Utils.Translate("Home.TypeReturn")
        };

        private async Task ViewSettings()
        {
            await this.Navigate<SettingsViewModel>();
        }

        /// <summary>
        /// The order matters: the device token is loaded before SellerName, whose fallback reads
        /// it, and SalesDate is set before WarrantyDate because setting SalesDate overwrites
        /// WarrantyDate.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            deviceToken = tokenRepository.GetDeviceToken();

            // Assigning the repository's own value raises the SelectedShop and ShopName
            // notifications for the view.
            SelectedShop = shopRepository.Selected;

            SalesDate = DateTime.Now;

            WarrantyDate = DateTime.Now;

            if (this.IsClientNationalityVisible)
            {
                // Preselects the first value that MetadataHelper returns.
                ClientNationality = MetadataHelper.GetAllValues<MetadataHelper.ClientNationality>().First();
            }

            // A stored seller name wins; otherwise the name is derived from the device token.
            if (String.IsNullOrWhiteSpace(SettingsWrapper.SellerName))
            {
                SellerName = GetSellerName(this.deviceToken);
            }
            else
            {
                SellerName = SettingsWrapper.SellerName;
            }
        }

        /// <summary>
        /// Builds the first name, a space, the first letter of the last name and a period.
        /// </summary>
        private string GetSellerName(DeviceTokenDTO deviceToken)
        {
            return $"{deviceToken.FirstName} {deviceToken.LastName.Substring(0, 1)}.";
        }

        /// <summary>
        /// Counts the items the repository has not yet sent.
        /// </summary>
        public async Task<int> GetPendingOrdersQuantity()
        {
            return await sellOutDataRepository.CountNotSentItems();
        }
    }
}
