/*
 * Pairs the phone with a shop by scanning a QR code whose JSON content becomes a device token for
 * the login form. PairPhone checks camera permission and starts continuous QR scanning. Each
 * non-blank read is stored in scanResult and run through ProcessScanResultCommand. That command
 * parses the JSON, adds the authorized brand codes and the device name, stops the scanner and
 * navigates to LoginFormViewModel. IsProcessing and the scanner's IsScanning gate incoming reads,
 * so reads that come while a result is being handled, or after scanning stops, are dropped.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Barcode;
using SellOutApp.Core.Services.Interfaces.Barcode;
using SellOutApp.Core.Services.Konnector.DTO;
using SellOutApp.Core.Services.Vibration;
using SellOutApp.Core.ViewModels.Base;
using SellOutApp.Core.ViewModels.Parameters;
using Xamarin.Essentials.Interfaces;
using ZXing;

namespace SellOutApp.Core.ViewModels
{
    public class ScanLoginViewModel : BaseApplicationMvxViewModel
    {
        private string scanResult;
        private IMvxCommand focusCommand;
        private readonly IBarcodeScannerService barcodeScannerService;
        private readonly IVibrateService vibrateService;
        private readonly IDeviceInfo deviceInfo;
        private readonly IPermissions permissions;

        public ScanLoginViewModel(
            IMvxNavigationService navigationService,
            IBarcodeScannerService barcodeScannerService,
            IVibrateService vibrateService,
            IDeviceInfo deviceInfo,
            IPermissions permissions)
            : base(navigationService)
        {
            this.barcodeScannerService = barcodeScannerService;
            this.vibrateService = vibrateService;
            this.deviceInfo = deviceInfo;
            this.permissions = permissions;

            barcodeScannerService.ValueRead += QRCodeScannerService_ValueRead;
        }

        /// <summary>
        /// Both commands are built anew on each property read rather than cached.
        /// </summary>
        public IMvxAsyncCommand PairPhoneCommand => new MvxAsyncCommand(async () => await PairPhone());

        public IMvxAsyncCommand ProcessScanResultCommand => new MvxAsyncCommand(async () => await ProcessScanResult());

        public IMvxCommand FocusCommand => focusCommand ?? (focusCommand = new MvxCommand(barcodeScannerService.Focus));

        public string TitleText => Utils.Translate("Login.PairTitle");

        public string DescriptionText => Utils.Translate("Login.ScanInstructions");

        public string CancelText => Utils.Translate("Global.Cancel");

        public bool CanSignIn => true;

        public bool IsProcessing { get; set; }

        public AcquireDeviceTokenDTO DeviceToken { get; private set; }

        private async Task PairPhone()
        {
            await ScanShopQRcode();
        }

        private async Task ProcessScanResult()
        {
            IsProcessing = true;

            try
            {
                // The scanned text must be JSON for AcquireDeviceTokenDTO; a parse failure or a
                // null result lands in the catch below.
                DeviceToken = JsonConvert.DeserializeObject<AcquireDeviceTokenDTO>(scanResult);
                // The brand codes come from local settings and replace whatever the scanned JSON
                // held.
                DeviceToken.BrandCodes = SettingsWrapper.BrandCodesAuthorized.ToList();

                // The token's Message field is itself a JSON string, parsed a second time to get
                // the shop GUID.
                var message = JsonConvert.DeserializeObject<MessageDTO>(DeviceToken.Message);

                DeviceToken.ShopDevicePair = new ShopDevicePairDTO()
                {
                    Guid = message.Guid,
                    DeviceToken = new DeviceTokenDTO
                    {
                        DeviceName = deviceInfo.Name
                    },
                };

                // The scanner stops only after both parses succeed, so a bad code leaves it
                // scanning.
                StopScanning();

                IsProcessing = false;

                vibrateService.VibrateShortly();

                await Navigate<LoginFormViewModel, AcquireDeviceTokenDTO>(DeviceToken);
            }
            catch (Exception)
            {
                // An unreadable code leaves the scanner running for the next read.
                IsProcessing = false;
            }
        }

        private async Task ScanShopQRcode()
        {
            var stopwatchOuter = Stopwatch.StartNew();
            try
            {
                var cameraPermission = await permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();

                // Without camera permission the user is alerted and the view closes; scanning is
                // never started.
                if (cameraPermission != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    await UserDialogs.AlertAsync(Utils.Translate("Global.NoCameraPermissions"), Utils.Translate("Global.Error"));
                    await Close();
                }
                else
                {
                    barcodeScannerService.ScanContinuously(new System.Collections.Generic.List<BarcodeFormat>() { BarcodeFormat.QR_CODE });
                }
            }
            finally
            {
                stopwatchOuter.Stop();
                Trace.WriteLine($"{nameof(ScanLoginViewModel)}.{nameof(ScanShopQRcode)} {stopwatchOuter.ElapsedMilliseconds}ms");
            }
        }

        private void QRCodeScannerService_ValueRead(object sender, EventArgs e)
        {
            // Reads that arrive while a result is being processed, or after the scanner has
            // stopped, are dropped.
            if (IsProcessing || !barcodeScannerService.IsScanning)
            {
                return;
            }

            if (e is BarcodeEventArgs eventArgs)
            {
                var textValue = eventArgs.TextValue;

                if (!string.IsNullOrWhiteSpace(textValue))
                {
                    // The raw text is kept in scanResult, where ProcessScanResult reads it.
                    scanResult = textValue;
                    ProcessScanResultCommand.Execute();
                }
            }
        }

        public void StopScanning()
        {
            barcodeScannerService?.StopScanning();
        }
    }
}
