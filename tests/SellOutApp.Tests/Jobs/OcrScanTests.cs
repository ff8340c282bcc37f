// Job "record a sale by OCR of the case back" (issue 9): brand 001 (child process) paired with shop
// 101; Home's scan button, the action sheet's Ocr, ScanActivity reading printed lines in front of the
// camera (reference line, number line), Confirm; and the skip button after 5 s.
using SellOutApp.Device;
using SkiaSharp;
using Xunit;
using static SellOutApp.Tests.Jobs.PairingTests;

namespace SellOutApp.Tests.Jobs
{
    [Collection("Device")]
    public class OcrScanTests : IDisposable
    {
        /// <summary>Its own back office: shop 101 takes 3 devices, and other jobs pair with it too.</summary>
        readonly BackOffice office = new();

        public void Dispose() => office.Dispose();

        /// <summary>From a fresh brand-001 device: pairs (and lets Home come), opens the OCR scan, then runs the commands;
        /// gives the current screen printed by each "screen" (the first on entering the scan).</summary>
        string[] Screens(params string[] commands)
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "sellout-ocr-" + Guid.NewGuid().ToString("N")[..8]);
            var output = office.RunDevice(office.Config("001"), dataDir, office.PairingScript(101)
                .Concat(new[] { "wait 3000", "tap scan_button", $"dialog {Text("Home.Ocr")}", "screen" })
                .Concat(commands)).Replace("\r", "");
            return output.Split("\n> ").Where(s => s.StartsWith("screen\n"))
                .Select(s => s[s.IndexOf("\nscreen: ")..]).ToArray();
        }

        [Fact]
        public void PrintedReferenceAndNumberOpenConfirmWithTheBrandLetter()
        {
            var screens = Screens("ocr 21030422001001 84512367", "wait 15000", "screen");

            Assert.StartsWith("\nscreen: ScanActivity", screens[0]);
            Assert.Matches("button_skip_scan Button \"[^\"]+\" invisible", screens[0]);
            var confirm = screens[1];
            Assert.StartsWith("\nscreen: ConfirmActivity", confirm);
            Assert.Contains("confirm_textfield_reference EditText \"O21030422001001\"", confirm);
            Assert.Contains("confirm_textfield_serialnumber EditText \"84512367\"", confirm);
        }

        [Fact]
        public void WithoutANumberTheScanWaitsAndSkipOpensAnEmptyConfirm()
        {
            var screens = Screens("ocr 21030422001001 WATCH", "wait 8000", "screen", "tap button_skip_scan", "screen");

            var scan = screens[1];
            Assert.StartsWith("\nscreen: ScanActivity", scan);
            Assert.Contains("scan_reference_result TextView \"21030422001001\"", scan);
            Assert.Contains("scan_serial_result TextView \"\"", scan);
            Assert.Matches("button_skip_scan Button \"[^\"]+\"$", scan.Split('\n').Single(l => l.Contains("button_skip_scan")));
            var confirm = screens[2];
            Assert.StartsWith("\nscreen: ConfirmActivity", confirm);
            Assert.Contains("confirm_textfield_reference EditText \"O\"", confirm);
            Assert.Contains("confirm_textfield_serialnumber EditText \"\"", confirm);
        }

        [Fact]
        public void BackToHomeAndIntoTheScanAgainStillReads()
        {
            var screens = Screens("back", "tap scan_button", $"dialog {Text("Home.Ocr")}", "ocr 21030422001001 84512367", "wait 15000", "screen");

            Assert.Contains("confirm_textfield_serialnumber EditText \"84512367\"", screens[1]);
        }

        /// <summary>A 4:3 camera: the lines in the middle 16:9 band of its frame, as the screen shows it.</summary>
        [Fact]
        public void FourByThreeFrameIsReadToo()
        {
            var file = Path.Combine(Path.GetTempPath(), $"ocr-4by3-{Guid.NewGuid():N}.jpg");
            using (var text = SKBitmap.Decode(CameraScene.Text("21030422001001", "84512367")))
            using (var frame = new SKBitmap(1440, 1080))
            {
                using (var canvas = new SKCanvas(frame))
                {
                    canvas.Clear(SKColors.White);
                    canvas.DrawBitmap(text, SKRect.Create(0, 135, 1440, 810));
                }
                File.WriteAllBytes(file, frame.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray());
            }
            var screens = Screens("camera " + file, "wait 15000", "screen");

            Assert.Contains("confirm_textfield_serialnumber EditText \"84512367\"", screens[1]);
        }
    }
}
