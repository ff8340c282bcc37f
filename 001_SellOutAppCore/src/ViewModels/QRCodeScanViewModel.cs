/*
 * Listens to the barcode scanner's ValueRead event and routes each read by scan stage and barcode
 * format. The first read parses a card code and checks its format. For every brand but Omega it
 * then asks the Konnector warranty service whether the card is valid and already paired. A
 * datamatrix read fills shopUserData.Datamatrix. A PropertyChanged handler on this object watches
 * HasScannedTwice and, once both flags are set, stops the scanner and navigates on. SkipScanAsync
 * moves the same flags forward by hand, so the flags and shopUserData are the state that all of
 * these paths share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Barcode;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.Services.Interfaces.Barcode;
using SellOutApp.Core.Services.Vibration;
using SellOutApp.Core.ViewModels.Parameters;
using Tesseract;
using ZXing;

namespace SellOutApp.Core.ViewModels
{
    /// <summary>
    /// Drives the two-step scan: first the warranty card QR code (or an EAN datamatrix for Dralalin
    /// and Hamilton), then the watch datamatrix. HasScannedOnce and HasScannedTwice record
    /// progress.
    /// </summary>
    public class QRCodeScanViewModel : ScanViewModel
    {
        private readonly IBarcodeScannerService barcodeScannerService;
        private readonly IKonnectorRestService konnectorRestService;
        private readonly IVibrateService vibrateService;

        private IMvxCommand focusCommand;
        private IMvxAsyncCommand goToPictureCommand;
        private IMvxAsyncCommand goToConfirmCommand;
        /// <summary>
        /// Setting this to a new value raises PropertyChanged, which is what starts navigation in
        /// QRCodeScanViewModel_PropertyChanged.
        /// </summary>
        private bool hasScannedTwice;
        private bool hasScannedOnce;
        private IMvxAsyncCommand scanQRcodesCommand;

        public QRCodeScanViewModel(
            IMvxNavigationService navigationService,
            ITesseractApi tesseractApi,
            IBarcodeScannerService barcodeScannerService,
            IVibrateService vibrateService,
            IKonnectorRestService konnectorRestService)
            : base(navigationService, tesseractApi)
        {
            this.barcodeScannerService = barcodeScannerService;
            this.vibrateService = vibrateService;
            this.konnectorRestService = konnectorRestService;

            // Every decoded barcode from the scanner service reaches
            // QRCodeScannerService_ValueRead through this subscription.
            this.barcodeScannerService.ValueRead += QRCodeScannerService_ValueRead;
            // Subscribing to its own PropertyChanged lets a change to HasScannedTwice, from a scan
            // or a skip, trigger the move to the next view.
            this.PropertyChanged += QRCodeScanViewModel_PropertyChanged;
        }

        /// <summary>
        /// Dralalin and Hamilton never scan a card QR code, so they show the datamatrix texts from
        /// the start.
        /// </summary>
        public string TitleText => hasScannedOnce || SettingsWrapper.Brand == Brand.Dralalin || SettingsWrapper.Brand == Brand.Hamilton ? DataMatrixTitleText : QRCodeTitleText;

        /// <summary>
        /// Follows the same brand and stage rule as TitleText, and refreshes with it when
        /// HasScannedOnce changes.
        /// </summary>
        public string DescriptionText => hasScannedOnce || SettingsWrapper.Brand == Brand.Dralalin || SettingsWrapper.Brand == Brand.Hamilton ? DataMatrixDescriptionText : QRCodeDescriptionText;

        public static string CancelText => Utils.Translate("Global.Cancel");

        public static string SkipScanText => Utils.Translate("Scan.SkipQR");

        public static string LoadingText => Utils.Translate("Scan.CheckingCardValidity");

        /// <summary>
        /// Reads through to shopUserData and raises no notification of its own; the view sees a new
        /// value when the HasScannedOnce setter raises all properties.
        /// </summary>
        public bool WarrantyCardValidated => shopUserData.WarrantyCardValidated;

        private static string QRCodeTitleText => Utils.Translate("Scan.QRTitle");

        private static string QRCodeDescriptionText => Utils.Translate("Scan.QRDesc");

        private string QRCodeSuccessPaired => Utils.Translate("Scan.CardPaired");

        private string QRCodeSuccessNotPaired => Utils.Translate("Scan.CardNotPaired");

        private static string QRCodeInvalidated => Utils.Translate("Scan.InvalidLonQR");

        private static string QRCodeServiceUnavailable => Utils.Translate("Scan.LonServiceUnavailable");

        private static string DataMatrixTitleText => Utils.Translate("Scan.DatamatrixTitle");

        private static string DataMatrixDescriptionText => Utils.Translate("Scan.DatamatrixPrompt");

        /// <summary>
        /// This command and the three below are created once and cached in their fields.
        /// </summary>
        public IMvxAsyncCommand ScanQRcodesCommand => scanQRcodesCommand ?? (scanQRcodesCommand = new MvxAsyncCommand(ScanBarcodes));

        public IMvxCommand FocusCommand => focusCommand ?? (focusCommand = new MvxCommand(barcodeScannerService.Focus));

        public IMvxAsyncCommand GoToPictureCommand => goToPictureCommand ?? (goToPictureCommand = new MvxAsyncCommand(NavigateToPicture));

        public IMvxAsyncCommand GoToConfirmCommand => goToConfirmCommand ?? (goToConfirmCommand = new MvxAsyncCommand(ScanComplete));

        /// <summary>
        /// Unlike the cached commands above, each read of this property builds a new command.
        /// </summary>
        public IMvxAsyncCommand SkipScanCommand => new MvxAsyncCommand(SkipScanAsync);

        public bool HasScannedOnce
        {
            get => hasScannedOnce;
            set
            {
                SetProperty(ref hasScannedOnce, value);
                // TitleText, DescriptionText and WarrantyCardValidated depend on this flag or on
                // data set just before it, so all bindings are refreshed rather than just this
                // one.
                RaiseAllPropertiesChanged();
            }
        }

        public bool HasScannedTwice
        {
            get => hasScannedTwice;
            // SetProperty raises PropertyChanged only when the value actually changes, so setting
            // true twice triggers navigation once.
            set => SetProperty(ref hasScannedTwice, value);
        }

        public static bool IsQrCodeValidationEnabled
        {
            get
            {
                // Omega skips server validation of the card; every other brand validates it.
                return SettingsWrapper.Brand == Brand.Omega ? false : true;
            }
        }

        private async void QRCodeScanViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HasScannedTwice))
            {
                // Both flags must be true, so setting HasScannedTwice while HasScannedOnce is
                // still false navigates nowhere.
                if (HasScannedOnce && HasScannedTwice)
                {
                    StopScanning();
                    // Dralalin and Hamilton go straight to confirmation; the other brands go to
                    // the picture step first.
                    if (SettingsWrapper.Brand == Brand.Dralalin || SettingsWrapper.Brand == Brand.Hamilton)
                    {
                        await GoToConfirmCommand.ExecuteAsync();
                    }
                    else
                    {
                        await GoToPictureCommand.ExecuteAsync();
                    }
                }
            }
        }

        private void QRCodeScannerService_ValueRead(object sender, EventArgs e)
        {
            // Event args of any other type are ignored.
            if (e is BarcodeEventArgs eventArgs)
            {
                var textValue = eventArgs.TextValue;
                var barcodeFormat = eventArgs.BarcodeFormat;

                if (!string.IsNullOrWhiteSpace(textValue))
                {
                    // In the first stage a QR code is read as a card and any other format as a
                    // datamatrix. In the second stage only DATA_MATRIX reads count. Once
                    // HasScannedTwice is set, no branch matches and every read is ignored.
                    if (!HasScannedOnce && !HasScannedTwice)
                    {
                        if (barcodeFormat == BarcodeFormat.QR_CODE)
                        {
                            // Wait blocks the thread that raised the event until the work,
                            // including any network call and alert, has finished.
                            ReadQRCode(textValue).Wait();
                        }
                        else
                        {
                            AnalyseScannedDatamatrixValue(textValue).Wait();
                        }
                    }
                    else if (HasScannedOnce && !HasScannedTwice)
                    {
                        if (barcodeFormat == BarcodeFormat.DATA_MATRIX)
                        {
                            AnalyseScannedDatamatrixValue(textValue).Wait();
                        }
                    }
                }
            }
        }

        private Task ScanBarcodes()
        {
            var stopwatchOuter = Stopwatch.StartNew();
            try
            {
                // Datamatrix is decoded for every brand.
                var barcodeFormats = new List<BarcodeFormat>() { BarcodeFormat.DATA_MATRIX };

                // Dralalin and Hamilton scan only datamatrix codes, so QR codes are not decoded for
                // them.
                if (SettingsWrapper.Brand != Brand.Dralalin && SettingsWrapper.Brand != Brand.Hamilton)
                {
                    barcodeFormats.Add(BarcodeFormat.QR_CODE);
                }

                barcodeScannerService.ScanContinuously(barcodeFormats);
                // ScanContinuously is called synchronously, so an already finished task is
                // returned; the elapsed time is written to Trace in the finally block.
                return Task.FromResult(true);
            }
            finally
            {
                stopwatchOuter.Stop();
                Trace.WriteLine($"{nameof(QRCodeScanViewModel)}.{nameof(ScanBarcodes)} {stopwatchOuter.ElapsedMilliseconds}ms");
            }
        }

        public void StopScanning()
        {
            barcodeScannerService?.StopScanning();
        }

        public async Task SkipScanAsync()
        {
            // Skipping the first step asks for the card id by hand, except for Dralalin and
            // Hamilton where it just advances; skipping the second step marks scanning complete.
            if (!HasScannedOnce && !HasScannedTwice)
            {
                if (SettingsWrapper.Brand == Brand.Dralalin || SettingsWrapper.Brand == Brand.Hamilton)
                {
                    HasScannedOnce = true;
                }
                else
                {
                    // Strips everything but ASCII letters and digits and uppercases the rest as
                    // the user types; for example "ab-12 c" becomes "AB12C", and MaxLength caps
                    // input at 13 characters.
                    Regex rgx = new Regex("[^a-zA-Z0-9]");
                    var promptValue = await UserDialogs.PromptAsync(new PromptConfig()
                    {
                        InputType = InputType.Name,
                        Title = Utils.Translate("Scan.CardIdTitle"),
                        Message = Utils.Translate("Scan.CardIdPrompt"),
                        MaxLength = 13,
                        OnTextChanged = (PromptTextChangedArgs args) =>
                        {
                            args.Value = rgx.Replace(args.Value, "").ToUpperInvariant();
                        }
                    });

                    if (promptValue.Ok)
                    {
                        try
                        {
                            if (SettingsWrapper.Brand == Brand.Dralalin || SettingsWrapper.Brand == Brand.Hamilton)
                            {
                                await AnalyseScannedDatamatrixValue(promptValue.Value);
                            }
                            else
                            {
                                // A typed id passes through the same format check as a scanned
                                // one; a failure throws ArgumentException, which the catch below
                                // turns into an alert.
                                var scannedQR = new QRCode() { Code = promptValue.Value };
                                AddScannedCardIdValue(scannedQR);

                                // The typed card is sent for server validation whatever
                                // IsQrCodeValidationEnabled says.
                                await AnalyseScannedQRCode();
                            }
                        }
                        catch (ArgumentException)
                        {
                            await UserDialogs.AlertAsync(Utils.Translate("Confirm.InvalidCardId"));
                        }
                    }
                }
            }
            else if (HasScannedOnce && !HasScannedTwice)
            {
                // Skipping the datamatrix step sets the flag that triggers navigation through the
                // PropertyChanged handler.
                HasScannedTwice = true;
            }
        }

        private async Task ReadQRCode(string qrCodeValue)
        {
            try
            {
                var sclectedBrandCode = SettingsWrapper.LaunchBrandCode;
                // An ArgumentException from parsing or from the format check in
                // AddScannedCardIdValue is swallowed below, so the scanner keeps waiting for a
                // better read.
                var scannedQr = ScannedValueHelper.FetchCardInfoData(qrCodeValue, sclectedBrandCode);
                AddScannedCardIdValue(scannedQr);

                // The phone vibrates only once the card code has passed the format check.
                vibrateService.VibrateShortly();

                if (IsQrCodeValidationEnabled)
                {
                    await AnalyseScannedQRCode();
                }
                else
                {
                    HasScannedOnce = true;
                    // Without validation, the datamatrix data is parsed from the QR code's own
                    // value and the flow goes straight to the picture step, skipping the
                    // datamatrix scan.
                    shopUserData.Datamatrix = ScannedValueHelper.FetchDatamatrixInfoData(shopUserData.QRCode.Value, sclectedBrandCode);
                    StopScanning();
                    await GoToPictureCommand.ExecuteAsync();
                }
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// Outcomes: a successful check advances the stage and, if the card is already paired,
        /// first navigates to the picture step. An invalid card shows an alert and stays on the
        /// first stage. An unreachable service shows an alert but still advances. With no
        /// connection, the stage advances and the card is marked not validated.
        /// </summary>
        private async Task AnalyseScannedQRCode()
        {
            string errorMessage;
            bool serviceUnavailable = false;
            if (IsConnected)
            {
                try
                {
                    IsLoading = true;
                    await IsCardIdAlreadyPaired();
                    IsLoading = false;
                    if (IsAlreadyPaired)
                    {
                        StopScanning();
                        // For a paired card, CheckCardInfo has already filled the datamatrix from
                        // the server, so the datamatrix scan is skipped.
                        await GoToPictureCommand.ExecuteAsync();
                    }
                    HasScannedOnce = true;
                    return;
                }
                catch (ArgumentException)
                {
                    // HasScannedOnce stays false here, so the next QR read is handled as a
                    // first-stage card again.
                    errorMessage = QRCodeInvalidated;
                }
                catch
                {
                    // Any exception other than ArgumentException, including the wrapped Konnector
                    // failure, is treated as the service being unavailable.
                    errorMessage = QRCodeServiceUnavailable;
                    serviceUnavailable = true;
                }
                IsLoading = false;
                await UserDialogs.AlertAsync(errorMessage);
                if (serviceUnavailable)
                {
                    HasScannedOnce = true;
                }
            }
            else
            {
                HasScannedOnce = true;
                shopUserData.WarrantyCardValidated = false;
            }
        }

        private async Task AnalyseScannedDatamatrixValue(string textValue)
        {
            try
            {
                // Parsed with the brand code chosen at launch; the brand branches below decide
                // which field of the result is needed.
                var scannedValue = ScannedValueHelper.FetchDatamatrixInfoData(textValue, SettingsWrapper.LaunchBrandCode);
                // Dralalin and Hamilton read two datamatrix codes: the first must carry an EAN, the
                // second a serial number; reads lacking the needed field are ignored.
                if (SettingsWrapper.Brand == Brand.Dralalin || SettingsWrapper.Brand == Brand.Hamilton)
                {
                    if (!HasScannedOnce && !string.IsNullOrWhiteSpace(scannedValue.EAN))
                    {
                        shopUserData.Datamatrix = scannedValue;
                        AddScannedRefValue(scannedValue.EAN);
                        HasScannedOnce = true;
                        vibrateService.VibrateShortly();
                    }
                    else if (HasScannedOnce && !string.IsNullOrWhiteSpace(scannedValue.SerialNumber))
                    {
                        // The datamatrix object stored in the first stage is kept and only its
                        // serial number is updated, so the EAN read earlier survives.
                        shopUserData.Datamatrix.SerialNumber = scannedValue.SerialNumber;
                        AddScannedNumberValue(scannedValue.SerialNumber);
                        HasScannedTwice = true;
                        vibrateService.VibrateShortly();
                    }
                }
                else
                {
                    // For the other brands any datamatrix that parses completes the second stage.
                    shopUserData.Datamatrix = scannedValue;
                    HasScannedTwice = true;
                    vibrateService.VibrateShortly();
                }
            }
            catch (ArgumentException)
            {
            }
            catch (Exception)
            {
            }
        }

        private async Task IsCardIdAlreadyPaired()
        {
            // Reset before the call, so a failed check leaves the card counted as not paired.
            IsAlreadyPaired = false;

            var brandCode = SettingsWrapper.LaunchBrandCode;
            var cardId = shopUserData.QRCode.Code;

            await CheckCardInfo(brandCode, cardId);
        }

        private async Task CheckCardInfo(string brandCode, string cardId)
        {
            try
            {
                var policyInfo = await konnectorRestService.GetWarrantyInfo(brandCode, cardId);

                shopUserData.WarrantyCardValidated = true;

                // An empty GenericInfo.Id means the card is not yet paired. Otherwise the server's
                // reference, with dots removed (for example "12.34.56" becomes "123456"), and its
                // Id become the datamatrix values.
                if (string.IsNullOrEmpty(policyInfo.GenericInfo.Id))
                {
                    IsAlreadyPaired = false;
                }
                else
                {
                    IsAlreadyPaired = true;

                    shopUserData.Datamatrix = new Datamatrix { Reference = policyInfo.GenericInfo.Reference.Replace(".", ""), SerialNumber = policyInfo.GenericInfo.Id };
                }
            }
            catch (WarrantyCheckException productCheckException)
            {
                // The service did answer, so the card counts as validated, but the error is
                // rethrown as ArgumentException, which AnalyseScannedQRCode reports as an invalid
                // card.
                shopUserData.WarrantyCardValidated = true;
                throw new ArgumentException("Invalid warranty card id", productCheckException);
            }
            catch (Exception ex)
            {
                // Every other failure is wrapped in a plain Exception, which AnalyseScannedQRCode
                // reports as the service being unavailable.
                throw new Exception("Cannot retrieve warranty card info from Konnector", ex);
            }
        }

        private void AddScannedCardIdValue(QRCode scannedQR)
        {
            // Throws ArgumentException for a blank or wrongly formatted code; only a code that
            // passes is stored in WarrantyCardNumber and shopUserData.QRCode.
            if (string.IsNullOrWhiteSpace(scannedQR.Code) || !IsCorrectCardIdFormat(scannedQR.Code))
            {
                throw new ArgumentException(nameof(scannedQR.Code));
            }

            WarrantyCardNumber = scannedQR.Code;
            shopUserData.QRCode = scannedQR;
        }

        private static bool IsCorrectCardIdFormat(string code)
        {
            bool codeFormatToRespect;
            // Only Dorvera enforces a length, exactly 12 characters; every other non-blank code
            // passes.
            if (SettingsWrapper.Brand == Brand.Dorvera)
            {
                var cardIdLength = code.Length;
                codeFormatToRespect = cardIdLength == 12;
            }
            else
            {
                codeFormatToRespect = true;
            }

            return codeFormatToRespect;
        }

        private async Task NavigateToPicture()
        {
            // The shared shopUserData travels to the picture step together with the Activation
            // operation.
            var scanNavigationParameter = new ScanNavigationParameter { ShopUserData = shopUserData, Operation = WarrantyOperation.Activation };
            await Navigate<PictureViewModel, ScanNavigationParameter>(scanNavigationParameter);
        }
    }
}
