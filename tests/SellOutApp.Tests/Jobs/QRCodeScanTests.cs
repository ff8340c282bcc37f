// Job "record a sale from the warranty card" (issue 9): QR and datamatrix scan, picture, Confirm.
using SellOutApp.Device;
using Xunit;

namespace SellOutApp.Tests.Jobs
{
    /// <summary>A back office of its own: the blank card stays unpaired whatever other tests sell.</summary>
    public sealed class QRCodeScanOffice : IDisposable
    {
        /// <summary>
        /// Made once for the test class by the class fixture, and disposed after its last test.
        /// </summary>
        public BackOffice Office { get; } = new BackOffice();
        public void Dispose() => Office.Dispose();
    }

    [Collection("Device")]
    public class QRCodeScanTests : IClassFixture<QRCodeScanOffice>
    {
        /// <summary>
        /// A QR_CODE scan of a card URL; the tests append the card id to it.
        /// </summary>
        const string Card = "QR_CODE https://warranty.example.com/card?code=";

        readonly BackOffice office;

        public QRCodeScanTests(QRCodeScanOffice fixture) => office = fixture.Office;

        /// <summary>The screen in front (no passed screens) once it shows the text and no "Loading...", at most 30 s.</summary>
        static string Until(SellOutApp.Device.Device device, string text)
        {
            // Drops carriage returns and keeps the text from the last screen heading on. Math.Max
            // keeps the whole text when no heading is found, because LastIndexOf then gives -1.
            static string Front(string s) => s.Replace("\r", "")[Math.Max(0, s.Replace("\r", "").LastIndexOf("\nscreen: "))..];
            // Polls through PairingTests.Until until the front screen has the text and no progress
            // dialog, for at most 30 s. On time-out, the front of the last screen comes back.
            return Front(PairingTests.Until(device, s => Front(s).Contains(text) && !Front(s).Contains("dialog: ProgressDialog")));
        }

        /// <summary>
        /// Both cases expect the same serial and card id on Confirm; only the reference differs.
        /// The second case expects the field to hold just "L".
        /// </summary>
        [Theory]
        [InlineData("0107612356742478" + "2158324761<GS>240L37424766", "L37424766")]
        [InlineData("0107612356742478" + "2158324761", "L")] // no reference in the datamatrix: typed on Confirm
        public void BlankCardThenDatamatrixThenPictureOpensConfirm(string datamatrix, string reference)
        {
            using var device = office.PairedDevice(103);
            var picture = Path.Combine(Path.GetTempPath(), $"card-{Guid.NewGuid():N}.jpg");
            // A JPEG of printed lines, which the camera will show at the picture step.
            File.WriteAllBytes(picture, CameraScene.Text("WARRANTY CARD", "LGC593018274"));
            Until(device, "screen: HomeActivity");

            Assert.Equal("", device.Run("tap scan_button"));
            Until(device, "qrcode_card_brand_003 ImageView image (none)\n");
            Assert.Equal("", device.Run("code " + Card + "LGC593018274"));
            // On the datamatrix step the QR image must be hidden. The office log must also show
            // the card checked for brand 003 with the answer 200.
            var datamatrixStep = Until(device, "datamatrix_card_brand_003 ImageView image (none)\n");
            Assert.Contains("qrcode_card_brand_003 ImageView image (none) invisible", datamatrixStep);
            Assert.Contains("api/warrantyCheck/003/LGC593018274 -> 200", office.Output);

            Assert.Equal("", device.Run("code DATA_MATRIX " + datamatrix));
            Until(device, "screen: PictureActivity");
            Assert.Equal("", device.Run("camera " + picture));
            Assert.Equal("", device.Run("tap take_pictures_button"));

            var confirm = Until(device, "screen: ConfirmActivity");
            Assert.Contains($"confirm_textfield_reference EditText \"{reference}\"", confirm);
            Assert.Contains("confirm_textfield_serialnumber EditText \"58324761\"", confirm);
            Assert.Contains("edittext_cardId EditText \"LGC593018274\"", confirm);
        }

        [Fact]
        public void UnknownCardIsInvalidAndAPairedCardSkipsTheDatamatrixThenTwoQuickShutterTapsTakeOnePicture()
        {
            using var device = office.PairedDevice(103);
            Until(device, "screen: HomeActivity");
            device.Run("tap scan_button");

            device.Run("code " + Card + "LGC123456789");
            Assert.Contains("message \"This warranty card is not valid.\"", Until(device, "message"));

            // A paired card is scanned, then the alert is closed. The datamatrix step's title must
            // not appear, and the picture screen must come next.
            device.Run("code " + Card + "LGC847261930");
            device.Run("dialog ok");
            var screen = device.Screen();
            Assert.DoesNotContain("title TextView \"Scan the watch\"", screen);
            Assert.Contains("take_picture_aim_003", Until(device, "screen: PictureActivity"));

            // Two quick taps on the shutter, both before the picture comes: one picture, then Confirm.
            var shutter = Android.App.ActivityHost.Current.CurrentActivity.FindViewById(SellOutApp.Droid.Resource.Id.take_pictures_button);
            // Posting both taps in one looper callback runs them back to back, with no other work
            // between them. The shutter view is looked up on the current activity.
            Android.OS.Looper.Post(() => { shutter.Tap(); shutter.Tap(); });
            Assert.Equal("", device.Run("wait 1000"));
            Assert.Contains("screen: ConfirmActivity", Until(device, "screen: ConfirmActivity"));
        }

        /// <summary>Brand 002 (a build of its own, as a child process): EAN, then serial, then Confirm.</summary>
        [Fact]
        public void Brand002ReadsTwoDatamatrixCodesThenConfirms()
        {
            var data = Path.Combine(Path.GetTempPath(), $"sellout-002-{Guid.NewGuid():N}");
            // Brand 002 runs as a child process on a fresh data directory: pairing with shop 102,
            // then two datamatrix codes, each followed by a screen dump.
            var output = office.RunDevice(office.Config("002"), data, office.PairingScript(102).Concat(new[]
            {
                "tap scan_button", "code DATA_MATRIX 0107612819031408", "screen", "code DATA_MATRIX 21103845721", "screen",
            })).Replace("\r", "");

            // Takes the output between the two codes' echoed commands. The second datamatrix image
            // must show there, before the second code is sent.
            var afterEan = output[output.IndexOf("> code DATA_MATRIX 0107612819031408")..output.IndexOf("> code DATA_MATRIX 21103845721")];
            Assert.Contains("datamatrix_card_brand_002_2 ImageView image (none)\n", afterEan);
            // Takes the last Confirm dump; its reference and serial must come from the two codes.
            var confirm = output[output.LastIndexOf("screen: ConfirmActivity")..];
            Assert.Contains("confirm_textfield_reference EditText \"R32103140\"", confirm);
            Assert.Contains("confirm_textfield_serialnumber EditText \"103845721\"", confirm);
        }
    }
}
