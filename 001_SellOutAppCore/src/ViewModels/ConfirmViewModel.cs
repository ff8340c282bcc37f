/*
 * Backs the screen where a scanned or typed watch sale or return is reviewed and then sent.
 * Setting ReferenceOrEan, Serial or CardId normalizes the text, writes it into the shared
 * ConfirmData and may start online lookups. CheckReference finds the brand code, material number
 * and picture. CheckSerial compares warranty data with that material number and sets
 * IsWatchNumberConfirmed. Prepare must run first because every setter writes into _confirmData;
 * Initialize may then call CheckReference and fetches the location. ConfirmCommand runs
 * PostSellOut, which either posts the record or offers to keep it as pending, and both routes save
 * the record and return home.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using System.Collections.Generic;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials.Interfaces;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Konnector.DTO;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.ViewModels.Base;
using System.Text.RegularExpressions;
using Microsoft.AppCenter.Analytics;
using System.Linq;
using SellOutApp.Core.WarrantyCheck;

namespace SellOutApp.Core.ViewModels
{
    public class ConfirmViewModel : BaseApplicationMvxViewModel<ConfirmData>
    {
        /// <summary>
        /// Shown when the server answers Conflict for a sale. Accepting it sets IsReturn on the
        /// data and runs ConfirmCommand again, so PostSellOut reruns with isReturn true.
        /// </summary>
        private readonly ConfirmConfig _returnConfirmationConfig;

        private readonly ISellOutDataRepository _sellOutDataRepository;

        private readonly IKonnectorRestService _konnectorRestService;

        private readonly IShopRepository _shopRepository;

        private readonly IGeolocation _geolocation;

        private readonly IAlertService _alertService;

        /// <summary>
        /// The ConfirmData received in Prepare. The setters, the checks and PostSellOut all read
        /// and write it, and the Is…Valid properties are computed from it.
        /// </summary>
        private ConfirmData _confirmData;

        /// <summary>
        /// Last known device location, filled by GetLocationAsync. It stays null when unavailable,
        /// and PostSellOut passes it on only when location is required.
        /// </summary>
        public Location Location { get; private set; }

        /// <summary>
        /// True if the "Watch number" field has been modified at least once
        /// </summary>
        private bool _serialAlreadyModified;

        /// <summary>
        /// True if the "Reference" field has been modified at least once
        /// </summary>
        private bool _referenceAlreadyModified;

        /// <summary>
        /// When true and the reference is still empty after Prepare sets it, Prepare fills the
        /// field with the digit characters taken from the EAN pattern's text before its first
        /// backslash.
        /// </summary>
        public bool PrefillEan { get; set; }

        /// <summary>
        /// Control the behaviour after the reference entry is validated.
        /// True for converting the EAN to reference after validation.
        /// False for keeping the EAN and make it appear in the sellout record.
        /// </summary>
        public bool ConvertEanToRef { get; set; }

        private byte[] imageData;
        /// <summary>
        /// Picture bytes from the Content of the deserialized picture response. A failed fetch
        /// leaves the previous value.
        /// </summary>
        public byte[] ImageData
        {
            get => imageData;
            private set => SetProperty(ref imageData, value);
        }

        private string watchBrandCode;
        /// <summary>
        /// CheckReference sets this from the reference or EAN, then replaces it with the first
        /// found watch's code. PostSellOut falls back to the code derived from ReferenceOrEan if it
        /// is still null.
        /// </summary>
        public string WatchBrandCode
        {
            get => watchBrandCode;
            set => SetProperty(ref watchBrandCode, value);
        }

        private string referenceOrEan;
        public string ReferenceOrEan
        {
            get => referenceOrEan;
            // Normalizes first: trims, uppercases and prepends the brand prefix when missing. For
            // example, if the prefix were "AB", input " x12 " is stored as "ABX12".
            set 
            {
                string trimmedValue = value.Trim().ToUpper();
                if (!trimmedValue.StartsWith(SettingsWrapper.BrandPrefix)) trimmedValue = SettingsWrapper.BrandPrefix + trimmedValue;
                SetProperty(ref referenceOrEan, trimmedValue);
                // When ConvertEanToRef is on and the value equals RetrivedMaterialNr, the data and
                // lookup state are left untouched. Otherwise the conversion done in CheckReference
                // would clear the material number that CheckSerial and GetWatchImage need, and
                // would start the lookup again.
                if (!ConvertEanToRef || trimmedValue != _confirmData.RetrivedMaterialNr)
                {
                    _confirmData.ReferenceNumber = trimmedValue;
                    // An empty material number marks the reference as not yet looked up.
                    // CheckSerial does nothing until CheckReference fills it again.
                    _confirmData.RetrivedMaterialNr = string.Empty;
                    // The first assignment comes from Prepare, so the event fires only for later
                    // edits.
                    if (_referenceAlreadyModified)
                    {
                        Analytics.TrackEvent(EventConstants.WatchReferenceModificationEvent);
                    }
                    if (ValidateReference(trimmedValue))
                    {
                        // CheckReference is started without await, so the setter returns while the
                        // lookup may still be running.
                        CheckReference();
                    }
                    _referenceAlreadyModified = true;
                    RaisePropertyChanged(nameof(IsReferenceValid));
                    RaisePropertyChanged(nameof(IsModelValid));
                }
            }
        }
        private string serial;
        public string Serial
        {
            get => serial;
            set 
            {
                string trimmedValue = value.Trim().ToUpper();
                SetProperty(ref serial, trimmedValue);
                // Stored before validation, so IsSerialValid and IsModelValid also reflect an
                // invalid serial.
                _confirmData.WatchNumber = trimmedValue;
                if (_serialAlreadyModified)
                {
                    Analytics.TrackEvent(EventConstants.WatchNumberModificationEvent);
                }
                // Lookups start only when the serial matches either the new or the old pattern.
                if (ValidateSerial(trimmedValue))
                {
                    SetSerial(trimmedValue);
                }
                _serialAlreadyModified = true;
                RaisePropertyChanged(nameof(IsSerialValid));
                RaisePropertyChanged(nameof(IsModelValid));
                // Card id visibility depends on whether the serial is in the old format, so it is
                // re-raised on every change.
                RaisePropertyChanged(nameof(IsCardIdVisible));
            }
        }
        /// <summary>
        /// For Syrarex, a serial in the newer format is used to look up the reference first. A
        /// serial in the old format is checked only once a card id is present, because the warranty
        /// query for old serials uses the card number.
        /// </summary>
        private async Task SetSerial(string serial)
        {
            // The warranty query uses the Syrarex brand code from settings, not a code derived
            // from the typed reference.
            if ((SettingsWrapper.Brand == Brand.Syrarex) && !Regex.IsMatch(serial, SettingsWrapper.RegexWatchNumberOld))
            {
                await SetReferenceFromSerial(SettingsWrapper.BrandCodeForBrand(Brand.Syrarex), serial);
            }
            if (!Regex.IsMatch(serial, SettingsWrapper.RegexWatchNumberOld) || !string.IsNullOrEmpty(CardId))
            {
                await CheckSerial();
            }
            
        }

        private string cardId;
        public string CardId
        {
            get => cardId;
            set 
            {
                string trimmedValue = value.Trim().ToUpper();
                // Unlike the reference and serial setters, this event fires on every assignment,
                // including the first one from Prepare.
                Analytics.TrackEvent(EventConstants.WatchCardIdModificationEvent);
                SetProperty(ref cardId, trimmedValue);
                _confirmData.WarrantyCardNumber = trimmedValue;
                // Prepare sets Serial before CardId, so Serial is already filled here. For a
                // new-format serial the card id is only stored and validated; no lookup runs.
                if (ValidateCardId(trimmedValue) && Regex.IsMatch(Serial, SettingsWrapper.RegexWatchNumberOld))
                {
                    SetCardId(trimmedValue);
                }
                RaisePropertyChanged(nameof(IsCardIdValid));
                RaisePropertyChanged(nameof(IsModelValid));
            }
        }

        /// <summary>
        /// For old-format serials the warranty service is queried by card number. The card id is
        /// therefore used to fetch the reference first and then to run the serial check.
        /// </summary>
        private async Task SetCardId(string cardId)
        {
            await SetReferenceFromSerial(SettingsWrapper.BrandCodeForBrand(Brand.Syrarex), cardId);
            await CheckSerial();
        }

        /// <summary>
        /// Editable after a skipped scan. For the brand tested first here, it is editable only when
        /// no card number came with the data; for every other brand it is always editable.
        /// </summary>
        public bool IsSerialFieldEnabled
        {
            get =>
                _confirmData.IsSkippedScan
                    || (SettingsWrapper.Brand == Brand.Omega 
                            ? string.IsNullOrEmpty(_confirmData.WarrantyCardNumber)
                            : true);
        }

        public bool IsReferenceFieldEnabled
        {
            // On Syrarex, the reference can be edited only offline, because online it is filled
            // from the serial.
            get => _confirmData.IsSkippedScan
                    || (SettingsWrapper.Brand == Brand.Omega
                            ? string.IsNullOrEmpty(_confirmData.WarrantyCardNumber)
                            : SettingsWrapper.Brand == Brand.Syrarex
                                ? !IsConnected : true);
        }

        /// <summary>
        /// Set once in Prepare from the incoming card number.
        /// </summary>
        public bool IsCardIdFieldEnabled { get; private set; }

        /// <summary>
        /// Dorvera always shows the card field. Syrarex shows it only while the serial is in the
        /// old format, matching ValidateCardId.
        /// </summary>
        public bool IsCardIdVisible
        {
            get => SettingsWrapper.Brand == Brand.Dorvera
                        || (SettingsWrapper.Brand == Brand.Syrarex && Regex.IsMatch(Serial, SettingsWrapper.RegexWatchNumberOld));
        }

        /// <summary>
        /// True when the warranty data matched, false on a mismatch or rejection, and null when the
        /// warranty service failed. IsModelValid counts null as accepted, so an unreachable service
        /// does not block posting.
        /// </summary>
        public bool? IsWatchNumberConfirmed
        {
            get => _confirmData.IsWatchNumberValidated;
            set => _confirmData.IsWatchNumberValidated = value;
        }

        public bool IsReturn
        {
            get => _confirmData.IsReturn;
        }

        private IMvxAsyncCommand confirmCommand;
        public IMvxAsyncCommand ConfirmCommand
        {
            // Commands are created on first access and cached. The lambda reads IsReturn at
            // execution, so after the conflict dialog sets it, the rerun posts as a return.
            get => confirmCommand ?? (confirmCommand = new MvxAsyncCommand(async () => await PostSellOut(_confirmData.IsReturn)));
        }

        private IMvxAsyncCommand discardCommand;
        public IMvxAsyncCommand DiscardCommand
        {
            // Leaves for the home screen without saving anything.
            get => discardCommand ?? (discardCommand = new MvxAsyncCommand(Navigate<HomeViewModel>));
        }

        private IMvxAsyncCommand checkReferenceCommand;
        public IMvxAsyncCommand CheckReferenceCommand
        {
            get => checkReferenceCommand ?? (checkReferenceCommand = new MvxAsyncCommand(CheckReference));
        }

        private IMvxAsyncCommand checkSerialCommand;
        public IMvxAsyncCommand CheckSerialCommand
        {
            get => checkSerialCommand ?? (checkSerialCommand = new MvxAsyncCommand(CheckSerial));
        }

        /// <summary>
        /// The alert service is resolved from the IoC container, not injected. The return dialog is
        /// built once, with texts translated at construction.
        /// </summary>
        public ConfirmViewModel(IMvxNavigationService navigationService, ISellOutDataRepository sellOutDataRepository, IKonnectorRestService konnectorRestService, 
            IShopRepository shopRepository, IGeolocation geolocation) : base(navigationService)
        {
            _sellOutDataRepository = sellOutDataRepository;
            _konnectorRestService = konnectorRestService;
            _shopRepository = shopRepository;
            _geolocation = geolocation;
            _alertService = Mvx.IoCProvider.Resolve<IAlertService>();
            _returnConfirmationConfig = new ConfirmConfig
            {
                Message = "Confirm.AlreadySold".Translate(),
                OkText = "Confirm.Return".Translate(),
                CancelText = "Global.Cancel".Translate(),
                OnAction = (bool res) =>
                {
                    if (res)
                    {
                        _confirmData.IsReturn = true;
                        ConfirmCommand.Execute();
                    }
                }
            };
        }

        public override async Task Initialize()
        {
            // CheckReference runs here only for a blank reference on a scan that was not skipped.
            // With an empty reference, that call skips the lookup and only refreshes IsModelValid.
            if (string.IsNullOrWhiteSpace(ReferenceOrEan) && !_confirmData.IsSkippedScan)
            {
                await CheckReference();
            }
            if (SettingsWrapper.IsLocationRequired)
            {
                // Awaited, so Location is set, or left null, before Initialize completes.
                await GetLocationAsync();
            }
        }
        public override void Prepare(ConfirmData parameter)
        {
            // Must come before the property assignments below, because each setter writes into
            // _confirmData. Serial is set before CardId because the CardId setter matches Serial
            // against the old pattern.
            _confirmData = parameter;
            ReferenceOrEan = _confirmData.ReferenceNumber;
            Serial = _confirmData.WatchNumber;
            CardId = _confirmData.WarrantyCardNumber ?? "";
            if (PrefillEan && string.IsNullOrEmpty(ReferenceOrEan))
            {
                // Keeps only the digits of the EAN pattern's text before its first backslash; the
                // ReferenceOrEan setter then adds the brand prefix.
                ReferenceOrEan = new Regex("[^\\d]").Replace(
                    SettingsWrapper.RegexEan.Split('\\')[0],
                    ""
                );
            }
            // Read from parameter rather than CardId. A card number that came with the scan locks
            // the field, except on Syrarex.
            IsCardIdFieldEnabled =
                string.IsNullOrEmpty(parameter.WarrantyCardNumber)
                || SettingsWrapper.Brand == Brand.Syrarex;
        }

        /// <summary>
        /// Builds a dialog whose message begins with the given reason. Accepting saves the record
        /// as pending through AddToPendingAsync; cancelling keeps the user on this screen with
        /// nothing saved.
        /// </summary>
        private ConfirmConfig GenerateAddToPendigConfig(string translatedReason, SellOutData sellOutData)
        {
            return new ConfirmConfig
            {
                Message = $"{translatedReason}. {"Confirm.PendingPrompt".Translate()}",
                OkText = "Confirm.AddToPending".Translate(),
                CancelText = "Global.Cancel".Translate(),
                OnAction = async (bool res) =>
                {
                    if (res)
                    {
                        await AddToPendingAsync(sellOutData);
                    }
                }
            };
        }

        /// <summary>
        /// Every early return still reaches the finally block, so the loading state is cleared on
        /// all paths.
        /// </summary>
        private async Task PostSellOut(bool isReturn = false)
        {
            try
            {
                IsLoading = true;
                if (!IsModelValid)
                {
                    // An invalid model returns without any message.
                    return;
                }
                // Uses the brand code found by the reference lookup; without a lookup (offline), the
                // brand code of the reference or EAN.
                watchBrandCode = watchBrandCode ?? SettingsWrapper.BrandCodeForEanOrReference(ReferenceOrEan);
                // The selected shop must have a counterpart for the watch's brand code. That shop
                // replaces the selected one before conversion, so the record carries the
                // brand-matching shop.
                var relatedBrandShop = _shopRepository.GetRelatedBrandShop(_confirmData.SelectedShop, watchBrandCode);
                if (relatedBrandShop == null)
                {
                    UserDialogs.Alert("Confirm.WrongBrand".Translate(), "Confirm.ErrorTitle".Translate(), null);
                    return;
                }
                _confirmData.SelectedShop = relatedBrandShop;
                SellOutData soData = Converter.ToSellOutData(_confirmData, watchBrandCode, SettingsWrapper.IsLocationRequired ? Location : null);
                // Offline, no request is made; the user is offered to keep the record as pending.
                if (!IsConnected)
                {
                    UserDialogs.Confirm((GenerateAddToPendigConfig("Confirm.OfflineMode".Translate(), soData)));
                    return;
                }
                // A record the converter already marked PendingValidation is not posted; it goes
                // the same pending route as offline.
                if (soData.SyncStatus == SyncStatus.PendingValidation)
                {
                    UserDialogs.Confirm((GenerateAddToPendigConfig("Global.ServiceUnavailable".Translate(), soData)));
                    return;
                }
                TransactionalDataDTO data = Converter.ToTransactionalData(soData, _confirmData.DeviceTokenId, _confirmData.DeviceName, _confirmData.DeviceCode);
                data.StaffName = SettingsWrapper.SellerName;
                HttpResponseMessage result = await _konnectorRestService.ManageSellout(data);
                if (result.IsSuccessStatusCode)
                {
                    // Marked Sent before NavigateWithAlertToHome saves it, so the stored record is
                    // not treated as pending.
                    soData.SyncStatus = SyncStatus.Sent;
                    Analytics.TrackEvent(EventConstants.UploadSuccessEvent);
                    await NavigateWithAlertToHome(
                        ((isReturn) ? "Confirm.ReturnConfirmed" : "Confirm.OrderConfirmed").Translate(),
                        "Global.Success".Translate(),
                        soData);
                }
                else
                {
                    // Reads the error body as a JSON list; an empty body gives none. Other content
                    // throws and ends up in the generic catch.
                    List<TransactionalDataErrorDto> dtoList = JsonConvert.DeserializeObject<List<TransactionalDataErrorDto>>(await result.Content.ReadAsStringAsync());
                    // A null or empty list skips the report, but the status-code dialog below is
                    // still shown.
                    if (dtoList?.Count > 0)
                    { 
                        StringBuilder errors = new StringBuilder();
                        errors.AppendLine($"RMIS returned {dtoList.Count} error(s) when posting sellout:");
                        foreach (TransactionalDataErrorDto dto in dtoList)
                        {
                            errors.AppendLine($"Code: {(int)dto.Code} - {dto.Code}. Data:");
                            foreach (string key in dto.Data.Keys)
                            {
                                errors.AppendLine($"{key} - {dto.Data[key]}");
                            }
                        }
                        // add confirmData to the log
                        errors.AppendLine("\n" + JsonConvert.SerializeObject(_confirmData));
                        // The report carries the error codes, their data pairs and the serialized
                        // ConfirmData as a text attachment.
                        Crashes.TrackError(new SelloutException("RMIS returned errors when posting sellout"), null, ErrorAttachmentLog.AttachmentWithText(errors.ToString(), $"PostSellout_{DateTime.UtcNow}.log"));
                    }
                    switch (result.StatusCode)
                    {
                        // Traced: a sale answered with Conflict shows the return dialog; accepting
                        // reruns with isReturn true. If that return also gets Conflict, the
                        // pending dialog is offered instead.
                        case HttpStatusCode.Conflict:
                            {
                                if (!isReturn)
                                {
                                    UserDialogs.Confirm(_returnConfirmationConfig);
                                }
                                else
                                {
                                    UserDialogs.Confirm((GenerateAddToPendigConfig("Confirm.ErrorGeneric".Translate(), soData)));
                                }
                                break;
                            }
                        // Each remaining status only changes the reason text shown in the pending
                        // dialog.
                        case HttpStatusCode.Forbidden:
                            {
                                UserDialogs.Confirm((GenerateAddToPendigConfig("Confirm.WrongBrand".Translate(), soData)));
                                break;
                            }
                        case HttpStatusCode.ServiceUnavailable:
                            {
                                UserDialogs.Confirm((GenerateAddToPendigConfig("Global.ServiceUnavailable".Translate(), soData)));
                                break;
                            }
                        case HttpStatusCode.InternalServerError:
                            {
                                UserDialogs.Confirm((GenerateAddToPendigConfig("Global.InternalServerError".Translate(), soData)));
                                break;
                            }
                        default:
                            {
                                UserDialogs.Confirm((GenerateAddToPendigConfig("Confirm.ErrorGeneric".Translate(), soData)));
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception lands here, including an error body that is not a JSON list.
                // Nothing is saved, and the user sees the generic error.
                Crashes.TrackError(ex);
                UserDialogs.Alert("Confirm.ErrorGeneric".Translate(), "Confirm.ErrorTitle".Translate());
            }
            finally
            {
                IsLoading = false;
            }
        }

        public async Task AddToPendingAsync(SellOutData sellOutData)
        {
            // The post-save alert title depends only on the status. For example, a Forbidden reply
            // shows the wrong-brand reason in the dialog, but once saved the alert is titled with
            // the offline text, because the status is not PendingValidation.
            var reason = (sellOutData.SyncStatus == SyncStatus.PendingValidation)
                ? "Global.ServiceUnavailable".Translate()
                : "Confirm.OfflineMode".Translate();
            await NavigateWithAlertToHome($"{"Confirm.AddedToPending".Translate()}", reason, sellOutData);
        }

        private async Task NavigateWithAlertToHome(string message, string title, SellOutData sellOutData)
        {
            // Saves first. The alert is raised 500 ms after navigation to home completes, so it
            // appears over the home screen.
            await _sellOutDataRepository.Save(sellOutData);
            await Navigate<HomeViewModel>();
            await Task.Delay(500);
            UserDialogs.Alert(message, title);
        }

        private bool ValidateReference(string input)
        {
            // Valid when the brand code derived from the input is among the authorized codes. A
            // well-formed reference from an unauthorized brand fails.
            return SettingsWrapper.BrandCodesAuthorized.Contains(SettingsWrapper.BrandCodeForEanOrReference(input));
        }

        private bool ValidateSerial(string input)
        {
            // Accepts the current serial format and the old one alike.
            return Regex.IsMatch(input, SettingsWrapper.RegexWatchNumber) 
                || Regex.IsMatch(input, SettingsWrapper.RegexWatchNumberOld);
        }

        public bool ValidateCardId(string input)
        {
            // Dorvera always needs a card id matching the pattern. Brands reaching the default
            // case accept any input.
            switch (SettingsWrapper.Brand)
            {
                case Brand.Dorvera:
                    return Regex.IsMatch(input, SettingsWrapper.RegexWatchCardId);
                case Brand.Syrarex:
                    // On Syrarex, a card id is required only for old-format serials.
                    return !Regex.IsMatch(Serial, SettingsWrapper.RegexWatchNumberOld)
                        || Regex.IsMatch(input, SettingsWrapper.RegexWatchCardId);
                default:
                    return true;
            }
        }

        /// <summary>
        /// These read the values stored in _confirmData rather than the bound properties.
        /// </summary>
        public bool IsReferenceValid => ValidateReference(_confirmData.ReferenceNumber);
        public bool IsSerialValid => ValidateSerial(_confirmData.WatchNumber);
        public bool IsCardIdValid => ValidateCardId(_confirmData.WarrantyCardNumber);
        /// <summary>
        /// All three fields must be valid, and the serial confirmation must not be false; null
        /// passes.
        /// </summary>
        public bool IsModelValid => IsReferenceValid && IsSerialValid && IsCardIdValid && (IsWatchNumberConfirmed ?? true);

        private async Task CheckReference()
        {
            // Runs only when online with a non-empty reference. Every path inside the try returns,
            // so the final property raise is reached only when the lookup is skipped.
            if (IsConnected && !string.IsNullOrEmpty(ReferenceOrEan))
            {
                try
                {
                    IsLoading = true;
                    WatchBrandCode = SettingsWrapper.BrandCodeForEanOrReference(ReferenceOrEan);
                    // Cleared before the call, so a failed or empty lookup leaves no material
                    // number and CheckSerial stays inactive.
                    _confirmData.RetrivedMaterialNr = "";
                    List<WatchData> foundWatches = await RefitRestService.GetWatchDataByReference(ReferenceOrEan, WatchBrandCode, true);
                    if (foundWatches != null && foundWatches.Any())
                    {
                        // The first found watch supplies both the brand code and the material
                        // number.
                        WatchBrandCode = foundWatches.FirstOrDefault()?.BrandCode;
                        _confirmData.RetrivedMaterialNr = foundWatches.FirstOrDefault()?.Reference;
                        if (ConvertEanToRef)
                        {
                            // The setter compares this value with RetrivedMaterialNr. When they
                            // are equal it neither clears the number nor starts another lookup.
                            ReferenceOrEan = _confirmData.RetrivedMaterialNr;
                        }
                        // Same rule as SetSerial: check when the serial is new-format or a card id
                        // is present. CheckSerial is started without await, and the image fetch
                        // follows.
                        if (!string.IsNullOrEmpty(Serial) && (!Regex.IsMatch(Serial, SettingsWrapper.RegexWatchNumberOld) || !string.IsNullOrEmpty(CardId)))
                        {
                            CheckSerial();
                        }
                        await GetWatchImage();
                        return;
                    }
                    // No match: the user is alerted and the material number stays empty.
                    UserDialogs.Alert("Confirm.ErrorRefNotFound".Translate(), "Global.Error".Translate());
                    return;
                }
                catch (Exception ex)
                {
                    UserDialogs.Alert("Confirm.ErrorRefNotFound".Translate(), "Global.Error".Translate());
                    Crashes.TrackError(ex);
                    return;
                }
                finally
                {
                    IsLoading = false;
                }
            }
            await RaisePropertyChanged(nameof(IsModelValid));
        }

        private async Task CheckSerial()
        {
            // Needs a connection, a valid serial and a material number found by CheckReference;
            // otherwise it returns without touching the confirmation.
            if (IsConnected && IsSerialValid && !string.IsNullOrEmpty(_confirmData.RetrivedMaterialNr))
            {
                var currentBrandCode = SettingsWrapper.BrandCodeForEanOrReference(ReferenceOrEan);
                var brand = SettingsWrapper.BrandForBrandCode(currentBrandCode);
                // Only these three brands are queried. Other brand codes are confirmed without any
                // request.
                if (new Brand[] {Brand.Omega, Brand.Dorvera, Brand.Syrarex}.Contains(brand))
                {
                    // Old-format serials are queried by card number, new ones by the serial
                    // itself.
                    bool isOldSerial = Regex.IsMatch(_confirmData.WatchNumber, SettingsWrapper.RegexWatchNumberOld);
                    try
                    {
                        IsLoading = true;
                        GenericInfoDto watchInfo
                            = (await _konnectorRestService
                                .GetWarrantyInfo(
                                    currentBrandCode,
                                    (isOldSerial) ? _confirmData.WarrantyCardNumber : _confirmData.WatchNumber))
                            .GenericInfo;
                        IsLoading = false;
                        // Mismatch when the returned reference differs from the material number.
                        // For old serials, it is also a mismatch when the card number or the
                        // serial differs. SecondId is compared with spaces removed, so "12 34"
                        // matches a card id of "1234".
                        if (watchInfo.Reference != _confirmData.RetrivedMaterialNr ||
                            (
                                Regex.IsMatch(_confirmData.WatchNumber, SettingsWrapper.RegexWatchNumberOld) &&
                                (
                                    watchInfo.SecondId.Replace(" ", "") != _confirmData.WarrantyCardNumber ||
                                    watchInfo.Id != _confirmData.WatchNumber
                                )
                            )
                           )
                        {
                            IsWatchNumberConfirmed = false;
                            UserDialogs.Alert("Confirm.SerialRefMismatch".Translate());
                        }
                        else
                        {
                            IsWatchNumberConfirmed = true;
                        }
                    }
                    catch (WarrantyCheckException)
                    {
                        // A rejection from the warranty check sets false. The message reports a
                        // mismatch for old serials and an invalid serial for new ones.
                        IsWatchNumberConfirmed = false;
                        UserDialogs.Alert((isOldSerial) ? "Confirm.SerialRefMismatch".Translate() : "Confirm.InvalidSerial".Translate());
                    }
                    catch (Exception)
                    {
                        // Any other failure sets null, which IsModelValid still accepts.
                        IsWatchNumberConfirmed = null;
                        UserDialogs.Alert("Confirm.iTrackUnavailable".Translate());
                    }
                    finally
                    {
                        IsLoading = false;
                    }
                }
                else
                {
                    IsWatchNumberConfirmed = true;
                }
                // Raised after any outcome of a supported-brand check.
                await RaisePropertyChanged(nameof(IsModelValid));
            }
        }

        private async Task GetWatchImage()
        {
            //If it's null... well, no picture. :)
            if (!string.IsNullOrEmpty(_confirmData.RetrivedMaterialNr))
            {
                IsLoading = true;
                try
                {
                    var response = await _konnectorRestService.GetProductPicture(_confirmData.RetrivedMaterialNr);
                    if (response.IsSuccessStatusCode)
                    {
                        ImageData = JsonConvert.DeserializeObject<Picture>(await response.Content.ReadAsStringAsync()).Content;
                        await RaisePropertyChanged(nameof(ImageData));
                    }
                    else
                    {
                        // The failure is logged with the status and the serialized data. ImageData
                        // keeps its previous value, but the change is still raised.
                        Analytics.TrackEvent(EventConstants.WatchImageRequestFailedEvent, new Dictionary<string, string>() { { nameof(_confirmData), JsonConvert.SerializeObject(_confirmData) }, { nameof(response), response.StatusCode.ToString() } });
                        await RaisePropertyChanged(nameof(ImageData));
                        // Although default is listed first, the NotFound, Unauthorized and
                        // InternalServerError statuses still go to their own cases.
                        switch (response.StatusCode)
                        {
                            default:
                                UserDialogs.Alert("Confirm.ImageError".Translate(), "Global.Error".Translate());
                                break;
                            case HttpStatusCode.NotFound:
                                UserDialogs.Alert("Confirm.ImageNotFound".Translate(), "Global.Error".Translate());
                                break;
                            case HttpStatusCode.Unauthorized:
                                UserDialogs.Alert("Confirm.ImageDBUnavailable".Translate(), "Global.Error".Translate());
                                break;
                            case HttpStatusCode.InternalServerError:
                                UserDialogs.Alert("Confirm.ImageDBFail".Translate(), "Global.Error".Translate());
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Also catches failures in deserializing the picture JSON.
                    Crashes.TrackError(ex, new Dictionary<string, string>() { { nameof(_confirmData), JsonConvert.SerializeObject(_confirmData) } });
                    UserDialogs.Alert("Confirm.ImageException".Translate(), "Global.Error".Translate());
                    await RaisePropertyChanged(nameof(ImageData));
                }
                finally
                {
                    IsLoading = false;
                }
            }
        }

        private async Task GetLocationAsync()
        {
            try
            {
                // Uses the last known location rather than requesting a new fix.
                Location = await _geolocation.GetLastKnownLocationAsync();
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (Exception ex)
            {
                // Unable to get location
                Crashes.TrackError(ex);
            }
        }

        private async Task SetReferenceFromSerial(string brandCode, string serial)
        {
            IsLoading = true;
            try
            {
                GenericWarrantyDto info = await _konnectorRestService.GetWarrantyInfo(brandCode, serial);
                // The backing field is written first, so SetProperty in the setter may find no
                // change and raise nothing; the event is raised by hand here.
                referenceOrEan = info.GenericInfo.Reference;
                await RaisePropertyChanged(nameof(ReferenceOrEan));
                // The setter call still stores the reference in the data and may start
                // CheckReference.
                ReferenceOrEan = info.GenericInfo.Reference;
            }
            catch (Exception ex)
            {
                // Failures are only reported; the reference stays as it was.
                Crashes.TrackError(ex);
            }
            // Reset after the catch rather than in a finally block. Every exception is caught
            // above, so this line is reached.
            IsLoading = false;
        }
    }
}
