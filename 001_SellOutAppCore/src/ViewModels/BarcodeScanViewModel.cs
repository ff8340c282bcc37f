/*
 * Drives a scanning screen that listens to a barcode service and sorts each non-blank read into an
 * EAN-13 article reference or a Data Matrix watch serial. EAN-13 reads must pass a checksum before
 * they are stored. A watch serial is either stored, or looked up on the Konnector service when
 * Prepare has put the screen in warranty-check mode. Manual entry through prompt dialogs leads
 * into the same store-or-check paths. A one-permit semaphore guards the warranty lookup so that
 * reads arriving during a check are dropped rather than queued.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Barcode;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.Services.Interfaces.Barcode;
using SellOutApp.Core.ViewModels.Parameters;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Tesseract;
using Xamarin.Essentials;
using ZXing;

namespace SellOutApp.Core.ViewModels
{
    public class BarcodeScanViewModel : ScanViewModel
    {
        private readonly IBarcodeScannerService _barcodeScannerService;
        private readonly IKonnectorRestService _konnector;

        /// <summary>
        /// Set by Prepare. Decides whether a watch serial only gets recorded or starts a warranty
        /// lookup.
        /// </summary>
        public bool IsWarrantyCheckScan = false;

        /// <summary>
        /// WatchNumberResultFound comes from the base class. Once the serial step is done, whether
        /// scanned or skipped, this and the next two texts switch from the Data Matrix serial
        /// prompt to the barcode reference prompt.
        /// </summary>
        public string PleaseScanText { get => $"{Utils.Translate("Scan.PromptTitle", Utils.Translate(WatchNumberResultFound ? "Scan.Barcode" : "Scan.DataMatrix"), Utils.Translate(WatchNumberResultFound ? "Global.Reference" : "Global.Serial"))}"; }

        public string LocationText { get => $"{Utils.Translate(WatchNumberResultFound ? "Scan.BarcodeDesc" : "Scan.DatamatrixDesc")}"; }

        public string NoBarcodeText { get => $"{Utils.Translate("Scan.SkipOne", Utils.Translate(WatchNumberResultFound ? "Scan.Barcode" : "Scan.DataMatrix"))}"; }

        public string SkipScanLabel { get => $"{Utils.Translate("Scan.Skip")}"; }

        /// <summary>
        /// Built lazily on first access; every later access returns the same command instance.
        /// </summary>
        private IMvxCommand scanBarcodesCommand;
        public IMvxCommand ScanBarcodesCommand
        {
            get
            {
                return scanBarcodesCommand ?? (scanBarcodesCommand = new MvxCommand(ScanBarcodes));
            }
        }

        private IMvxCommand focusCommand;

        public IMvxCommand FocusCommand
        {
            // Binds straight to the service's Focus method. The constructor assigns
            // _barcodeScannerService, so the field is set before any binding reads this property.
            get { return focusCommand ?? (focusCommand = new MvxCommand(_barcodeScannerService.Focus)); }
        }

        /// <summary>
        /// Has one permit. CheckWarranty waits only 1 ms for it, so a second read that arrives
        /// while a lookup is running is skipped.
        /// </summary>
        private readonly Semaphore _warrantyCheckSemaphore = new Semaphore(1, 1);

        public BarcodeScanViewModel(IMvxNavigationService navigationService, ITesseractApi tesseractApi, IBarcodeScannerService barcodeScannerService, IKonnectorRestService konnector)
            : base(navigationService, tesseractApi)
        {
            _konnector = konnector;
            _barcodeScannerService = barcodeScannerService;
            // Subscribing here sends every read from the service through
            // BarcodeScannerService_ValueRead for as long as this instance lives.
            _barcodeScannerService.ValueRead += BarcodeScannerService_ValueRead;
        }

        private void ScanBarcodes()
        {
            Stopwatch sw = Stopwatch.StartNew();
            try
            {
                _barcodeScannerService.ScanContinuously(new List<BarcodeFormat> { BarcodeFormat.EAN_13, BarcodeFormat.DATA_MATRIX }); //Actually asking for all format can be very slow as it will try to decode matrix codes as other types. So we can just keep EAN_13 and DATA_MATRIX which seem to be the only formats we have.
            }
            finally
            {
                sw.Stop();
                Trace.WriteLine($"BarcodeScanViewModel.ScanBarcodes {sw.ElapsedMilliseconds}ms");
            }
        }

        private void BarcodeScannerService_ValueRead(object sender, EventArgs e)
        {
            // Event args of any other type, and blank text values, are ignored.
            if (e is BarcodeEventArgs)
            {
                var text = (e as BarcodeEventArgs).TextValue;
                var format = (e as BarcodeEventArgs).BarcodeFormat;

                if (!string.IsNullOrWhiteSpace(text))
                {
                    AnalyseScannedValue(text, format);
                }
            }
        }

        private IMvxAsyncCommand skipWithPromptCommand;

        public IMvxAsyncCommand SkipWithPromptCommand
        {
            get { return skipWithPromptCommand ?? (skipWithPromptCommand = new MvxAsyncCommand(SkipWithPrompt)); }
        }

        private IMvxCommand skipDatamatrixOrBarcodeScanCommand;

        public IMvxCommand SkipDatamatrixOrBarcodeScanCommand
        {
            get { return skipDatamatrixOrBarcodeScanCommand ?? (skipDatamatrixOrBarcodeScanCommand = new MvxCommand(SkipDatamatrixOrBarcodeScan)); }
        }

        private void SkipDatamatrixOrBarcodeScan()
        {
            // The first skip marks the serial step as done. Any later skip marks the reference
            // step as done.
            if (!WatchNumberResultFound)
                WatchNumberResultFound = true;
            else
                WatchRefResultFound = true;
        }

        private async Task SkipWithPrompt()
        {
            var result = await UserDialogs.PromptAsync(new PromptConfig
            {
                Title = Utils.Translate("Global.SerialNumber"),
                Message = Utils.Translate("Scan.ManualEntry")
            });

            if (result.Ok)
            {
                // The trimmed entry goes into WatchNumberResult as well as the local serial.
                // CheckWarranty later compares the server's ID against WatchNumberResult.
                var serial = WatchNumberResult = result.Text.Trim();
                // A serial in the old format also needs a warranty card ID, which then replaces
                // serial for the next step. Cancelling that second prompt ends the method without
                // checking or completing.
                if (Regex.IsMatch(serial, SettingsWrapper.RegexWatchNumberOld))
                {
                    var pinResult = await UserDialogs.PromptAsync(new PromptConfig
                    {
                        Title = Utils.Translate("Global.WarrantyCardId"),
                        Message = Utils.Translate("Scan.ManualEntry")
                    });

                    if (pinResult.Ok)
                    {
                        serial = WarrantyCardNumber = pinResult.Text.Trim();
                    }
                    else
                        return;
                }

                if (IsWarrantyCheckScan)
                {
                    await CheckWarranty(serial);
                }
                else
                {
                    await ScanComplete();
                }
            }
        }

        private async Task CheckWarranty(string serial)
        {
            // If the permit is not free within 1 ms, the method returns at once without a dialog
            // or a lookup.
            if (_warrantyCheckSemaphore.WaitOne(1))
            {
                try
                {
                    WarrantyCheck.GenericWarrantyDto warrantyResponse;
                    // Same old-format rule as in manual entry. A cancelled card-ID prompt gives
                    // the permit back before returning.
                    if (Regex.IsMatch(serial, SettingsWrapper.RegexWatchNumberOld))
                    {
                        var pinResult = await UserDialogs.PromptAsync(new PromptConfig
                        {
                            Title = Utils.Translate("Global.WarrantyCardId"),
                            Message = Utils.Translate("Scan.ManualEntry")
                        });

                        if (pinResult.Ok)
                        {
                            serial = pinResult.Text.Trim();
                        }
                        else
                        {
                            _warrantyCheckSemaphore.Release();
                            return;
                        }
                    }

                    // The loading indicator stays up during the network call. The finally block
                    // hides it on every exit path.
                    UserDialogs.ShowLoading();
                    warrantyResponse = await _konnector.GetWarrantyInfo(SettingsWrapper.LaunchBrandCode, serial);
                    // A mismatch is raised as WarrantyCheckException, so the user sees the
                    // unknown-serial alert rather than the generic error.
                    if (warrantyResponse.GenericInfo.Id.Replace(" ", "").ToUpper() != WatchNumberResult.ToUpper())//temp workaround the server send the serial with some space get rid of them
                        throw new WarrantyCheckException("Serial doesn't match");

                    // On iOS, scanning stops before navigating and this view model is closed
                    // afterwards. Other platforms navigate first, stop scanning afterwards, and do
                    // not close this screen.
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        StopScanning();
                        await this.Navigate<WarrantyCheckViewModel, WarrantyCheck.GenericWarrantyDto>(warrantyResponse);
                        await Close();
                    }
                    else
                    {
                        await this.Navigate<WarrantyCheckViewModel, WarrantyCheck.GenericWarrantyDto>(warrantyResponse);
                        StopScanning();
                    }
                }
                catch (WarrantyCheckException wcex)
                {
                    // Both catch blocks report the error, alert the user and release the permit,
                    // so a new scan can retry the lookup.
                    Crashes.TrackError(wcex);
                    await UserDialogs.AlertAsync(Utils.Translate("WarrantyCheck.UnknownSerial"), Utils.Translate("Global.Error"));
                    _warrantyCheckSemaphore.Release();
                    return;
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                    await UserDialogs.AlertAsync(Utils.Translate("WarrantyCheck.UnexpectedError"), Utils.Translate("Global.Error"));
                    _warrantyCheckSemaphore.Release();
                    return;
                }
                finally
                {
                    UserDialogs.HideLoading();
                }
            }
        }

        private async Task AnalyseScannedValue(string textValue, BarcodeFormat barcodeFormat)
        {
            // The reference test runs first and accepts only EAN-13, while the watch-number test
            // accepts only Data Matrix, so one read never matches both.
            if (IsCorrectRefFormat(textValue, barcodeFormat))
            {
                AddScannedRefValue(textValue);
            }
            else if (IsCorrectWatchNumberFormat(textValue, barcodeFormat))
            {
                if (IsWarrantyCheckScan)
                {
                    // Stored before the lookup because CheckWarranty checks the server's returned
                    // ID against WatchNumberResult.
                    WatchNumberResult = textValue;
                    await CheckWarranty(textValue);
                }
                else
                {
                    AddScannedNumberValue(textValue);
                }
            }
        }

        /// <summary>
        /// Verify if the scanned value can really be an article number
        /// </summary>
        /// <param name="code">article number</param>
        /// <returns>true if the article number is correct</returns>
        private bool IsCorrectRefFormat(string code, BarcodeFormat barcodeFormat)
        {
            if (barcodeFormat != BarcodeFormat.EAN_13) //if the code is not EAN13 we know it will not match
                return false;

            if (code != Regex.Replace(code, "[^0-9]", "")) //We need digits only here.
                return false;

            if (code.Length != 13)
                return false;
            // Padding to 14 characters puts weight 1 on the first real digit and weight 3 on the
            // second, matching EAN-13 weighting, while the loop uses index parity. Index 13 then
            // holds the check digit.
            code = "0" + code;
            // Holds the 13 weighted digits that go into the checksum.
            var total = new int[13]; //can't use stackalloc
            for (var i = 0; i < 13; i++)
            {
                var pos = (i % 2 == 0) ? 3 : 1;
                total[i] = Parse(code, i, pos);
            }

            var sumOfPart = total[0] + total[1] + total[2] + total[3] + total[4] + total[5] + total[6] + total[7] + total[8] + total[9] + total[10] + total[11] + total[12];
            // Example: for 4006381333931, the padded weighted sum is 89, so (10 - 9) % 10 = 1,
            // which matches the last digit. A sum ending in 0 gives 0, not 10.
            var provisionnalCheckDigit = (10 - (sumOfPart % 10)) % 10;
            var checkDigit = Parse(code, 13);
            return provisionnalCheckDigit == checkDigit;
        }

        private int Parse(string entry, int rank, int factor = 1)
        {
            // Turns one character into its digit and multiplies it by factor. Callers pass only
            // strings that have already been checked to be all digits.
            return int.Parse(entry[rank].ToString()) * factor;
        }

        private bool IsCorrectWatchNumberFormat(string text, BarcodeFormat barcodeFormat)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            // Any non-blank Data Matrix value is accepted; its content is not checked.
            return barcodeFormat == BarcodeFormat.DATA_MATRIX;
        }

        protected override async Task ScanComplete()
        {
            // Scanning is stopped before the base completion logic runs. ExecuteSkipScanCommand
            // below keeps the same order.
            StopScanning();
            await base.ScanComplete();
        }

        protected override async Task ExecuteSkipScanCommand()
        {
            StopScanning();
            await base.ExecuteSkipScanCommand();
        }

        public void StopScanning()
        {
            // The null-conditional makes this a no-op if the service field is null.
            _barcodeScannerService?.StopScanning();
        }

        public override void Prepare(ScanNavigationParameter parameter)
        {
            base.Prepare(parameter);
            // Only WarrantyOperation.Check turns on warranty-check mode. Any other operation
            // stores the scanned serials instead.
            IsWarrantyCheckScan = parameter.Operation == WarrantyOperation.Check;
        }
    }
}
