// Job "check a warranty" (issue 13): Home's warranty check button opens the barcode scanner in check
// mode; a serial goes to Konnector's warrantyCheck and WarrantyCheckActivity shows the answer.
// Brand 003 in-process (shop 103, serial 58324761, card LGC847261930 of serial 5832476102); the lookup
// by card id of an old-format serial is Syrarex's (brand 004, child process, shop 104).
using Xunit;

namespace SellOutApp.Tests.Jobs
{
    [Collection("Device")]
    public class WarrantyCheckTests : IClassFixture<OwnBackOffice>
    {
        /// <summary>
        /// Every test in the class shares the one back office taken from the class fixture, so each
        /// test must set up its own shop and device.
        /// </summary>
        readonly BackOffice office;
        public WarrantyCheckTests(OwnBackOffice own) => office = own.Office;

        /// <summary>
        /// Keeps only the text from the last "screen: " marker onward, so text from earlier screens
        /// cannot satisfy the assertions, e.g. "screen: HomeActivity … screen:
        /// WarrantyCheckActivity …" yields the WarrantyCheckActivity part; output with no marker
        /// makes the range start at -1 and throws.
        /// </summary>
        static string Current(string screen) => screen[screen.LastIndexOf("screen: ")..];

        [Theory]
        [InlineData("99999999")]     // no such serial: 400
        [InlineData("LGC847261930")] // answered with the card's watch, whose serial is another
        public void UnknownSerialAlertsAndScanningGoesOnToAKnownSerialsWarranty(string unknown)
        {
            // The using declaration disposes the paired device when the test ends, including when
            // an assertion fails.
            using var device = office.PairedDevice(103);
            device.Run("tap manual_warranty_check_button");
            // The scanner opened by this button has its no-barcode button gone.
            Assert.Contains("button_no_barcode Button \"No datamatrix? Skip this step.\" gone", device.Screen());

            device.Run("code DATA_MATRIX " + unknown);
            // One snapshot is taken so both checks read the same screen while the alert is still
            // showing.
            var alert = device.Screen();
            Assert.Contains($"message \"{PairingTests.Text("WarrantyCheck.UnknownSerial")}\"", alert);
            Assert.Contains("screen: scanner (over BarcodeScanActivity)", alert);
            device.Run("camera");
            device.Run("dialog ok");

            // This scan only succeeds if the scanner still accepts codes after the alert was
            // dismissed.
            device.Run("code DATA_MATRIX 58324761");
            var warranty = Current(device.Screen());
            Assert.StartsWith("screen: WarrantyCheckActivity", warranty);
            Assert.Contains("brand_image ImageView image brand_image_003", warranty);
            Assert.Contains("watch_image ImageView image watchimage", warranty);
            Assert.Contains("warranty_reference TextView \"L37424766\"", warranty);
            Assert.Contains("warranty_serial TextView \"58324761\"", warranty);
            Assert.Contains($"warranty_status TextView \"{PairingTests.Text("WarrantyCheck.NotActivated")}\"", warranty);
            Assert.Contains("eventIcon ImageView image PrivateRepairIcon", warranty);
            Assert.Contains("eventType TextView \"Delivered\"", warranty);
            Assert.Contains("pos TextView \"Dorvera Boutique Paris\"", warranty);
            // No dialog may remain open over the warranty screen.
            Assert.DoesNotContain("dialog:", warranty);

            device.Run("tap warranty_home_button");
            Assert.StartsWith("screen: HomeActivity", Current(device.Screen()));
        }

        [Fact]
        public void OldFormatSerialTypedAfterSkipIsLookedUpByItsCardId()
        {
            // The random hex suffix gives each run its own data directory.
            var dataDir = Path.Combine(Path.GetTempPath(), "sellout-warranty-" + Guid.NewGuid().ToString("N"));
            // The check steps are appended after the shop 104 pairing steps, and the final
            // "screen" step makes the output end with the current screen, which Current then
            // reads.
            var output = office.RunDevice(office.Config("004"), dataDir, office.PairingScript(104).Concat(new[]
            {
                "tap manual_warranty_check_button", "tap button_skip_scan", "dialog TX123456789", "dialog TSCARD000417", "screen",
            }));

            var warranty = Current(output);
            Assert.StartsWith("screen: WarrantyCheckActivity", warranty);
            Assert.Contains("warranty_serial TextView \"TX123456789\"", warranty);
            // The twelve-character card id TSCARD000417 is shown in groups of four: "TSCA RD00
            // 0417".
            Assert.Contains("warranty_card_id TextView \"TSCA RD00 0417\"", warranty);
            Assert.Contains("warranty_reference TextView \"T1064171605100\"", warranty);
            // The request is made with the card id entered in the second dialog, not with the
            // serial TX123456789.
            Assert.Contains("/api/warrantyCheck/004/TSCARD000417 -> 200", office.Output);
        }
    }
}
