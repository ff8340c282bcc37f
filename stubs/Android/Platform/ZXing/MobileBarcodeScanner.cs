// Stand-in for ZXing.Net.Mobile's Android MobileBarcodeScanner: ScanContinuously opens the scanner
// screen (the camera with the custom overlay) on the device, decodes each camera frame with ZXing.Net
// under the options and calls back with each Result on the scanner's own thread (not the UI thread;
// the next frame waits for the handler); Cancel closes the screen.
// Seam for the device: MobileBarcodeScanner.Showing (the open scanner screen, null when closed),
// ShowingChanged and Handling (results being handled now); the screen's views are its Overlay.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using SkiaSharp;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner : MobileBarcodeScannerBase
    {
        static MobileBarcodeScanner showing;
        CancellationTokenSource scanning;

        /// <summary>The scanner screen open on the device (null when none).</summary>
        public static MobileBarcodeScanner Showing => showing;

        /// <summary>Raised (on the thread that opened or closed it) when the scanner screen opens or closes.</summary>
        public static event EventHandler ShowingChanged;

        static int handling;

        /// <summary>How many results the app's handlers are working on now (the device waits for 0).</summary>
        public static int Handling => Volatile.Read(ref handling);

        public View CustomOverlay { get; set; }

        /// <summary>What the scanner screen shows over the camera (null: the default screen, no views).</summary>
        public View Overlay => UseCustomOverlay ? CustomOverlay : null;

        public MobileBarcodeScanningOptions Options { get; private set; }

        /// <summary>Text of the last code read (the device shows it).</summary>
        public string LastText { get; private set; }

        public static void Initialize(Application application) { }

        public override void ScanContinuously(MobileBarcodeScanningOptions options, Action<Result> scanHandler)
        {
            Cancel();
            Options = options ?? MobileBarcodeScanningOptions.Default;
            var stop = scanning = new CancellationTokenSource();
            Show(this);
            var reader = Options.CreateReader();
            Task.Run(async () =>
            {
                await Task.Delay(Math.Max(0, Options.InitialDelayBeforeAnalyzingFrames), stop.Token);
                while (!stop.IsCancellationRequested)
                {
                    var result = Decode(reader);
                    if (result != null && !stop.IsCancellationRequested)
                    {
                        LastText = result.Text;
                        Interlocked.Increment(ref handling);
                        try { scanHandler(result); }
                        finally { Interlocked.Decrement(ref handling); }
                        await Task.Delay(Math.Max(1, Options.DelayBetweenContinuousScans), stop.Token);
                    }
                    else
                        await Task.Delay(Math.Max(1, Options.DelayBetweenAnalyzingFrames), stop.Token);
                }
            }, stop.Token).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    Console.Error.WriteLine($"MobileBarcodeScanner: {t.Exception.InnerException}");
            });
        }

        /// <summary>Reads a code from one camera frame (null when none is seen).</summary>
        static Result Decode(BarcodeReaderGeneric reader)
        {
            var frame = global::Android.Hardware.Camera.FrameSource?.Invoke();
            if (frame == null)
                return null;
            using var pixels = frame.SKBitmap.Copy(SKColorType.Bgra8888);
            var source = new RGBLuminanceSource(pixels.Bytes, pixels.Width, pixels.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            return reader.Decode(source);
        }

        public override void Cancel()
        {
            scanning?.Cancel();
            scanning = null;
            if (showing == this)
                Show(null);
        }

        public override void AutoFocus() { }

        static void Show(MobileBarcodeScanner scanner)
        {
            if (showing == scanner)
                return;
            var previous = showing;
            showing = scanner;
            if (previous != null && scanner != null)
                previous.Cancel();
            ShowingChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
