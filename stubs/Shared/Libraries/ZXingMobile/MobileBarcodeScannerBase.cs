// Stand-in for ZXing.Net.Mobile's platform-independent part: the scanner base class the app resolves
// and the scanning options. The Android stand-in's MobileBarcodeScanner derives from the base and
// shows the scanner screen; decoding is ZXing.Net's, set up by MobileBarcodeScanningOptions.CreateReader.
using System;
using System.Collections.Generic;
using System.Linq;
using ZXing;

namespace ZXing.Mobile
{
    public abstract class MobileBarcodeScannerBase
    {
        public bool UseCustomOverlay { get; set; }

        /// <summary>Shows the scanner and calls back with each code read until Cancel.</summary>
        public abstract void ScanContinuously(MobileBarcodeScanningOptions options, Action<Result> scanHandler);

        /// <summary>Closes the scanner.</summary>
        public abstract void Cancel();

        public abstract void AutoFocus();
    }

    public class CameraResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public override string ToString() => $"{Width}x{Height}";
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
        public bool? TryHarder { get; set; }
        public bool? TryInverted { get; set; }
        public bool? PureBarcode { get; set; }
        public bool? AutoRotate { get; set; }
        public string CharacterSet { get; set; }
        public bool UseNativeScanning { get; set; }
        public bool UseFrontCameraIfAvailable { get; set; }
        /// <summary>Milliseconds between two frames analysed.</summary>
        public int DelayBetweenAnalyzingFrames { get; set; } = 150;
        /// <summary>Milliseconds before the first frame is analysed.</summary>
        public int InitialDelayBeforeAnalyzingFrames { get; set; } = 300;
        /// <summary>Milliseconds after a code is read before the next read is reported.</summary>
        public int DelayBetweenContinuousScans { get; set; } = 1000;
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }

        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();

        /// <summary>A ZXing.Net reader set up from these options: reader.Decode(luminanceSource) gives the Result or null.</summary>
        public BarcodeReaderGeneric CreateReader()
        {
            var reader = new BarcodeReaderGeneric
            {
                AutoRotate = AutoRotate ?? false,
                TryInverted = TryInverted ?? false,
            };
            reader.Options.TryHarder = TryHarder ?? false;
            reader.Options.PureBarcode = PureBarcode ?? false;
            if (PossibleFormats != null && PossibleFormats.Any())
                reader.Options.PossibleFormats = PossibleFormats.ToList();
            if (!string.IsNullOrEmpty(CharacterSet))
                reader.Options.CharacterSet = CharacterSet;
            return reader;
        }

        /// <summary>The camera resolution to use: the selector's choice, else the largest.</summary>
        public CameraResolution SelectResolution(List<CameraResolution> available)
        {
            if (available == null || available.Count == 0) return null;
            return CameraResolutionSelector?.Invoke(available) ?? available.OrderByDescending(r => r.Width * r.Height).First();
        }
    }
}
