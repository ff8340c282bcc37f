/*
 * Lists the stored sell-outs, split into a pending view and a sent view, checks their warranties,
 * uploads them to the Konnector service, and exports them as a CSV attached to a composed email.
 * Prepare stores the shop user data that uploads need and makes SyncEnabled follow connectivity.
 * Initialize then runs warranty checks on sell-outs awaiting validation before it builds the list.
 * Each upload resolves the material number, rechecks validity if needed, posts the transaction and
 * maps the HTTP result to a SyncStatus. ChangeStatus writes that status back to the repository,
 * and then the list is rebuilt. Items holds every item view model, while DisplayedItems is the
 * filtered, newest-first slice the view binds to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CsvHelper;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.Services.Konnector.DTO;
using SellOutApp.Core.ViewModels.Base;
using SellOutApp.Core.ViewModels.Items;
using SellOutApp.Core.WarrantyCheck;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace SellOutApp.Core.ViewModels
{
    public class SummaryViewModel : BaseApplicationMvxViewModel<ShopUserData>
    {
        private const string FILE_TYPE = "text/csv";
        private const string FILE_EXT = ".csv";
        private const string FILE_NAME = "export";
        private const string DATE_FORMAT = "yyyyMMddHHmmss";
        private readonly ISellOutDataRepository sellOutDataRepository;
        private readonly IKonnectorRestService konnectorRestService;
        private readonly string BODY = string.Empty;
        private readonly string EMAIL_CC = string.Empty;
        private readonly string EMAIL_TO = string.Empty;
        private readonly string SUBJECT = string.Empty;
        private readonly IEmail email;
        private readonly IFileSystem fileSystem;
        private IMvxCommand sendCsvCommand;
        private IMvxCommand synchroniseAllCommand;
        private ShopUserData shopUserData;
        private SyncStatus displayedItemsStatus;
        private bool syncEnabled;

        public SummaryViewModel(IMvxNavigationService navigationService, ISellOutDataRepository sellOutDataRepository, IKonnectorRestService konnectorRestService, IEmail email, IFileSystem fileSystem) : base(navigationService)
        {
            this.sellOutDataRepository = sellOutDataRepository;
            this.konnectorRestService = konnectorRestService;
            this.email = email;
            this.fileSystem = fileSystem;
            DisplayedItems = new List<ScanItemViewModel>();
            // Assigning through the property rather than the field also builds the list once from
            // the repository, without validity checks.
            DisplayedItemsStatus = SyncStatus.Pending;
            // A change to IsConnected rebuilds the items, because each ScanItemViewModel receives
            // the connection state only when it is constructed.
            PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Holds every sell-out's item view model, unfiltered. RefreshListItems replaces it
        /// wholesale. It is also the source for the CSV export and for the error check after a bulk
        /// sync.
        /// </summary>
        private List<ScanItemViewModel> Items { get; set; }

        public List<ScanItemViewModel> DisplayedItems { get; private set; }

        public bool SyncEnabled
        {
            get => syncEnabled;
            set => SetProperty(ref syncEnabled, value);
        }

        public SyncStatus DisplayedItemsStatus
        {
            get => displayedItemsStatus;
            set
            {
                SetProperty(ref displayedItemsStatus, value);
                // Switching between the sent and pending views rebuilds the list, so
                // DisplayedItems matches the new filter.
                RefreshListItems(false);
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsConnected))
            {
                RefreshListItems(false);
            }
        }

        /// <summary>
        /// Commands are created on first access and cached, so the view always binds to the same
        /// instance.
        /// </summary>
        public IMvxCommand SendCsvCommand => sendCsvCommand ?? (sendCsvCommand = new MvxAsyncCommand(GenerateCsv));

        public IMvxCommand SynchroniseAllCommand => synchroniseAllCommand ?? (synchroniseAllCommand = new MvxAsyncCommand(SynchroniseAllPendingUploads));
        public override async Task Initialize()
        {
            await RefreshListItems(true);
            await base.Initialize();
        }

        public override void Prepare(ShopUserData parameter)
        {
            shopUserData = parameter;

            // The event fires only on a change, so SyncEnabled is also set once below from the
            // current state.
            Connectivity.ConnectivityChanged += (sender, args) =>
            {
                SyncEnabled = IsConnected;
            };

            SyncEnabled = IsConnected;
        }

        /// <summary>
        /// Reloads all sell-outs from the repository and rebuilds both Items and DisplayedItems.
        /// With withValidityCheck, each sell-out in PendingValidation is first checked
        /// concurrently, and IsLoading covers the wait.
        /// </summary>
        public async Task RefreshListItems(bool withValidityCheck = false)
        {
            var sellouts = sellOutDataRepository.GetSellOuts();
            if (withValidityCheck)
            {
                IsLoading = true;
                // The checks are awaited, so the list below is built from the sell-outs with the
                // statuses the checks gave them.
                await Task.WhenAll(sellouts.Where(item => item.SyncStatus == SyncStatus.PendingValidation).ToList().Select(async item =>
                {
                    // The Syncing status set here is kept and saved whenever CheckValidity changes
                    // nothing, for example for a brand outside its cases.
                    item.SyncStatus = SyncStatus.Syncing;
                    await CheckValidity(item);
                }));
                IsLoading = false;
            }

            Items = new List<ScanItemViewModel>();

            foreach (var sellOutData in sellouts)
            {
                // Each row gets callbacks into this view model. Syncing or deleting from a row
                // goes through SynchroniseAndChangeStatus or DeleteOrder, and both end by
                // refreshing the list.
                Items.Add(new ScanItemViewModel(UserDialogs, sellOutData, (sellOut) => SynchroniseAndChangeStatus(sellOut),
                    (sellOut) => DeleteOrder(sellOut),
                    IsConnected));
            }

            DisplayedItems = GetDisplayedItems();

            // DisplayedItems has a private setter that raises no notification, so the change is
            // raised here explicitly.
            await RaisePropertyChanged(nameof(DisplayedItems));
        }

        /// <summary>
        /// Pending means anything not yet Sent, error statuses included. Both lists sort newest
        /// first by parsing the scan time string with the current culture, and both return null
        /// while Items is unset.
        /// </summary>
        private List<ScanItemViewModel> PendingItems() =>
            Items?.Where(item => item.Status != SyncStatus.Sent).OrderByDescending(i => DateTime.Parse(i.ScanTimeString)).ToList();

        private List<ScanItemViewModel> SentItems() => Items?.Where(item => item.Status == SyncStatus.Sent).OrderByDescending(i => DateTime.Parse(i.ScanTimeString)).ToList();

        private List<ScanItemViewModel> GetDisplayedItems() => DisplayedItemsStatus == SyncStatus.Sent ? SentItems() : PendingItems();

        /// <summary>
        /// Writes every item, not only the displayed view, to a CSV in the cache directory. The
        /// file name is export followed by the local time as yyyyMMddHHmmss. It then opens an email
        /// with the file attached.
        /// </summary>
        private async Task GenerateCsv()
        {
            var filePath = System.IO.Path.Combine(fileSystem.CacheDirectory, string.Concat(FILE_NAME, System.DateTime.Now.ToString(DATE_FORMAT), FILE_EXT));
            using var memoryStream = System.IO.File.OpenWrite(filePath);
            using var textWriter = new System.IO.StreamWriter(memoryStream, Encoding.UTF8);
            // CurrentCulture governs how the values are formatted, so the output can differ by
            // device locale.
            using var csvWriter = new CsvWriter(textWriter, CultureInfo.CurrentCulture);
            csvWriter.WriteRecords(Items.Select(
                    x => new
                    {
                        Ref = x.ReferenceOrEan,
                        x.WatchBrand,
                        x.WatchNumber,
                        Date = x.ScanTimeString,
                        Status = x.Status,
                        Amount = x.SellOutValue,
                    }).ToArray());
            // The flush pushes the buffered rows into the file before the mail composer reads it.
            // The writers are disposed only when the method returns, which is after SendEmail.
            textWriter.Flush();
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
            await SendEmail(filePath);
        }

        /// <summary>
        /// When email is not supported on the device, the user gets a specific translated alert.
        /// Any other failure gets a generic alert and is reported to App Center.
        /// </summary>
        private async Task SendEmail(string path)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = SUBJECT,
                    Body = BODY,
                    To = new List<string> { EMAIL_TO },
                    Cc = new List<string> { EMAIL_CC },
                };
                message.Attachments.Add(new EmailAttachment(path, FILE_TYPE));
                await email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                UserDialogs.Alert(Utils.Translate("History.EmailNotConfig"), Utils.Translate("Global.Error"));
            }
            catch (Exception ex)
            {
                UserDialogs.Alert(Utils.Translate("Global.Error"));
                Crashes.TrackError(ex);
            }
        }

        private async Task SynchroniseAllPendingUploads()
        {
            IsLoading = true;
            // Uploads every sell-out that is not Sent, all at once. Each upload refreshes the list
            // itself, so the error check below reads the Items from the last refresh.
            await Task.WhenAll(sellOutDataRepository.GetSellOuts().Where(item => item.SyncStatus != SyncStatus.Sent).ToList().Select(SynchroniseAndChangeStatus).ToList());
            IsLoading = false;
            if (Items.Any(x => Utils.IsSyncStatusError(x.Status)))
            {
                UserDialogs.Alert(Utils.Translate("History.SyncErrorText"), Utils.Translate("Global.Error"));
            }
        }

        private async Task SynchroniseAndChangeStatus(SellOutData sellOut)
        {
            // Raising DisplayedItems first lets the view redraw before the upload. The result is
            // then saved through ChangeStatus, and the list is rebuilt without validity checks.
            await RaisePropertyChanged(nameof(DisplayedItems));
            var syncStatus = await SynchronisePendingUpload(sellOut);
            await ChangeStatus(sellOut, syncStatus);
            await RefreshListItems();
        }

        /// <summary>
        /// Returns the status to store rather than setting it, although validation and the validity
        /// check may already change the sell-out's fields. An unresolvable material number stops
        /// before any request. A validity check that leaves anything other than Pending returns
        /// that status without sending.
        /// </summary>
        public async Task<SyncStatus> SynchronisePendingUpload(SellOutData sellOut)
        {
            try
            {
                IsLoading = true;

                await ValidateSellOutData(sellOut);

                if (!sellOut.IsMaterialNrResolved)
                {
                    return SyncStatus.ErrorNotResolvable;
                }

                if (sellOut.SyncStatus == SyncStatus.PendingValidation)
                {
                    await CheckValidity(sellOut);
                    if (sellOut.SyncStatus != SyncStatus.Pending)
                    {
                        return sellOut.SyncStatus;
                    }
                }

                // Depends on Prepare having run, because the device token, name and code come from
                // shopUserData.
                var data = Converter.ToTransactionalData(sellOut, shopUserData.DeviceTokenId, shopUserData.DeviceName, shopUserData.DeviceCode);

                var result = await konnectorRestService.ManageSellout(data);

                if (result.IsSuccessStatusCode)
                {
                    return SyncStatus.Sent;
                }

                // Any failed response is read as an error list; an empty body gives none, and a
                // body that is not such a list throws and ends up as ErrorGeneric in the catch below.
                var errorList = JsonConvert.DeserializeObject<List<TransactionalDataErrorDto>>(await result.Content.ReadAsStringAsync());

                // A null list makes this comparison false, so only a non-empty error list is
                // reported.
                if (errorList?.Count > 0)
                {
                    var error = new StringBuilder();
                    error.AppendLine($"RMIS returned {errorList.Count} error(s) when posting sellout:");
                    foreach (var err in errorList)
                    {
                        // Logs each error code both as its number and as its name, followed by
                        // every key and value of its data.
                        error.AppendLine($"Code: {(int)err.Code} - {err.Code}. Data:");
                        foreach (var key in err.Data.Keys)
                        {
                            error.AppendLine($"{key} - {err.Data[key]}");
                        }
                    }
                    error.AppendLine($"\n{JsonConvert.SerializeObject(sellOut)}");
                    // The error lines and the sell-out's JSON go in as a text attachment, so the
                    // failed request can be inspected in App Center.
                    Crashes.TrackError(new SelloutException("RMIS returned errors when posting sellout"), null, ErrorAttachmentLog.AttachmentWithText(error.ToString(), $"SyncPending_{DateTime.UtcNow}.log"));
                }

                // A 403 gives ErrorNotAuthorized. A 409 gives ErrorConflict, which ChangeStatus
                // turns into a retry with the sell-out type inverted. Every other failure gives
                // ErrorGeneric.
                return result.StatusCode switch
                {
                    System.Net.HttpStatusCode.Forbidden => SyncStatus.ErrorNotAuthorized,
                    System.Net.HttpStatusCode.Conflict => SyncStatus.ErrorConflict,
                    _ => SyncStatus.ErrorGeneric,
                };
            }
            catch (Exception exception)
            {
                // Any exception is reported and becomes ErrorGeneric. That includes a failed
                // lookup and an error body that cannot be deserialised.
                Crashes.TrackError(exception);
                return SyncStatus.ErrorGeneric;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Does work only when the material number is unresolved. It looks up the watch by
        /// MaterialNr and takes the first result's Reference as the resolved number. A sell-out
        /// that is already resolved returns true without any request.
        /// </summary>
        public async Task<bool> ValidateSellOutData(SellOutData sellOut)
        {
            if (!sellOut.IsMaterialNrResolved)
            {
                var watchData = await RefitRestService.GetWatchDataByReference(sellOut.MaterialNr, SettingsWrapper.BrandCodeForEanOrReference(sellOut.MaterialNr));
                var resolvedMaterialNumber = watchData.FirstOrDefault()?.Reference;
                if (resolvedMaterialNumber != null)
                {
                    sellOut.ResolvedMaterialNr = resolvedMaterialNumber;
                    sellOut.IsMaterialNrResolved = true;
                }
                else
                {
                    sellOut.IsMaterialNrResolved = false;
                }

                // The brand code comes from the first result even when its reference is null, so
                // CheckValidity later switches on the backend's brand.
                if (watchData.FirstOrDefault()?.BrandCode != null)
                {
                    // Set the brandCode to the one coming from backend
                    sellOut.BrandCode = watchData.FirstOrDefault()?.BrandCode;
                }
            }

            return sellOut.IsMaterialNrResolved;
        }

        public async Task CheckValidity(SellOutData sellOut)
        {
            // Dispatches on the brand mapped from the sell-out's brand code, and brands without a
            // case keep their fields. The sell-out is saved whatever the outcome, and the
            // displayed list is notified.
            switch (SettingsWrapper.BrandForBrandCode(sellOut.BrandCode))
            {
                case Brand.Dorvera:
                    await CheckValidityDorvera(sellOut);
                    break;
                case Brand.Syrarex:
                case Brand.Evbelor:
                case Brand.Dortanor:
                    await CheckValidityTCM(sellOut);
                    break;
            }

            await sellOutDataRepository.Save(sellOut);
            await RaisePropertyChanged(nameof(DisplayedItems));
        }

        /// <summary>
        /// Looks up the warranty by card number. If the found reference, with its dots removed, or
        /// the found id differs from the scanned material or serial number, the sell-out needs
        /// confirmation. An exact match or an empty id gives Pending. Example: reference 12.345
        /// against material 12345 with the same serial gives Pending.
        /// </summary>
        private async Task CheckValidityDorvera(SellOutData sellOut)
        {
            try
            {
                var warrantyInfo = await konnectorRestService.GetWarrantyInfo(sellOut.BrandCode, sellOut.WarrantyCardNumber);

                sellOut.WarrantyCardValidated = true;

                if (!string.IsNullOrEmpty(warrantyInfo.GenericInfo.Id))
                {
                    var resolvedMaterialNumber = warrantyInfo.GenericInfo.Reference.Replace(".", string.Empty);
                    var resolvedSerialNumber = warrantyInfo.GenericInfo.Id;
                    sellOut.SyncStatus = sellOut.MaterialNr != resolvedMaterialNumber || sellOut.SerialNr != resolvedSerialNumber
                        ? SyncStatus.PendingConfirmation
                        : SyncStatus.Pending;
                }
                else
                {
                    sellOut.SyncStatus = SyncStatus.Pending;
                }
            }
            catch (WarrantyCheckException)
            {
                sellOut.SyncStatus = SyncStatus.ErrorNotResolvable;
            }
            catch (Exception)
            {
                // A WarrantyCheckException marks the sell-out unresolvable. Any other failure
                // keeps PendingValidation, so a later validating refresh checks it again.
                sellOut.SyncStatus = SyncStatus.PendingValidation;
            }
        }

        private async Task CheckValidityTCM(SellOutData sellOut)
        {
            // Looks up the warranty by serial number, and only when the material number is
            // resolved; otherwise nothing changes. IsSerialNumberValidated records true or false
            // from a definite answer, and null when the check itself threw.
            if (sellOut.IsMaterialNrResolved)
            {
                try
                {
                    var warrantyInfo = await konnectorRestService.GetWarrantyInfo(sellOut.BrandCode, sellOut.SerialNr);

                    // The reference is compared as returned, dots included, unlike the Dorvera
                    // check.
                    sellOut.IsSerialNumberValidated = warrantyInfo.GenericInfo.Reference == sellOut.ResolvedMaterialNr;
                    sellOut.SyncStatus = (bool)sellOut.IsSerialNumberValidated ? SyncStatus.Pending : SyncStatus.PendingConfirmation;
                }
                catch (WarrantyCheckException)
                {
                    sellOut.IsSerialNumberValidated = false;
                    sellOut.SyncStatus = SyncStatus.ErrorNotResolvable;
                }
                catch (Exception)
                {
                    sellOut.IsSerialNumberValidated = null;
                    sellOut.SyncStatus = SyncStatus.PendingValidation;
                }
            }
        }

        private async Task ChangeStatus(SellOutData sellOut, SyncStatus syncStatus)
        {
            // Deletes and then re-saves the sell-out with its new status. On a conflict, the
            // sell-out type is inverted and the status reset to Pending, so the next sync posts
            // the opposite kind of operation.
            await sellOutDataRepository.Delete(sellOut);
            if (syncStatus == SyncStatus.ErrorConflict)
            {
                Utils.InvertSellOutType(sellOut);
                sellOut.SyncStatus = SyncStatus.Pending;
            }
            else
            {
                sellOut.SyncStatus = syncStatus;
            }

            await sellOutDataRepository.Save(sellOut);
        }

        private async Task DeleteOrder(SellOutData sellOutData)
        {
            // Deletes the sell-out and then rebuilds the list, so the row disappears from the
            // view.
            await sellOutDataRepository.Delete(sellOutData);
            await RefreshListItems();
        }
    }
}
