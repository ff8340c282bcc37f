/*
 * Wraps a ZXing mobile scanner resolved from the MvvmCross container and republishes each decoded
 * barcode through ValueRead as BarcodeEventArgs. ScanContinuously starts camera scanning and
 * StopScanning cancels it. PerformValueRead raises the same event for a value that did not come
 * from the camera, so subscribers handle both sources alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SellOutApp.Core.Services.Interfaces.Barcode;
using ZXing;
using ZXing.Mobile;
using MvvmCross;

namespace SellOutApp.Core.Services.Barcode
{
    public class BarcodeScannerService : IBarcodeScannerService
    {
        /// <summary>
        /// Declared as a plain EventHandler, so handlers cast the args to BarcodeEventArgs.
        /// </summary>
        public event EventHandler ValueRead;

        /// <summary>
        /// Resolved from the container on every access rather than held in a field.
        /// </summary>
        private MobileBarcodeScannerBase Scanner => Mvx.IoCProvider.Resolve<MobileBarcodeScannerBase>();
        public bool IsScanning { get; private set; }

        private readonly IBarcodeScannerInitialiserService initialiserService;

        public BarcodeScannerService(IBarcodeScannerInitialiserService initialiserService)
        {
            this.initialiserService = initialiserService;
        }

        public void Initialise()
        {
            this.initialiserService?.InitialiseBarcodeScanner();
        }

        public void ScanContinuously(IEnumerable<BarcodeFormat> formats)
        {
            var scanningOptons = new MobileBarcodeScanningOptions
            {
                PossibleFormats = formats.ToList(),
                AutoRotate = false,
                TryHarder = true,
                TryInverted = true,
                DelayBetweenContinuousScans = 1,
                InitialDelayBeforeAnalyzingFrames = 2,
                UseNativeScanning = true,
                CameraResolutionSelector = availableResolutions =>
                {
                    // Picks the widest resolution offered: widths 640, 1280 and 1920 give 1920. An
                    // empty list makes Aggregate throw.
                    return availableResolutions.Aggregate((ar1, ar2) => (ar1.Width > ar2.Width) ? ar1 : ar2);
                },
            };

            this.Scanner.ScanContinuously(scanningOptons, HandleAction);
            // Set only after the scanner call returns, so a throwing start leaves it false.
            this.IsScanning = true;
        }

        public void StopScanning()
        {
            Scanner.Cancel();
            this.IsScanning = false;
        }

        private void HandleAction(Result result)
        {
            // Null results are dropped without raising ValueRead.
            if (result != null)
            {
                ValueRead?.Invoke(this, new BarcodeEventArgs(result.Text, result.BarcodeFormat));
            }
        }

        public void PerformValueRead(string input, BarcodeFormat format)
        {
            ValueRead?.Invoke(this, new BarcodeEventArgs(input, format));
        }

        public void Focus()
        {
            this.Scanner?.AutoFocus();
        }
    }
}
