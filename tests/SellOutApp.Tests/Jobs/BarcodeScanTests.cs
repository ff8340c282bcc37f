// Job "record a sale by barcode scan" (issue 7): brand 004 (Syrarex, ScanType.Barcode) on the device
// as a child process: Home's scan button, the datamatrix (serial) and EAN-13 (reference) steps, "no
// barcode", the skip prompt with an old-format serial and its card id, cancel. Seed of shop 104.
using Xunit;

namespace SellOutApp.Tests.Jobs
{
    /// <summary>
    /// The Device collection keeps this class from running alongside the other device classes.
    /// </summary>
    [Collection("Device")]
    public class BarcodeScanTests : IClassFixture<OwnBackOffice>
    {
        readonly BackOffice office;
        /// <summary>
        /// OwnBackOffice gives this class a back office of its own, apart from BackOffice.Shared.
        /// </summary>
        public BarcodeScanTests(OwnBackOffice own) => office = own.Office;

        /// <summary>Pairs a fresh brand-004 device with shop 104, runs the steps and gives what each "screen" printed.</summary>
        string[] Screens(params string[] steps)
        {
            // Each call gets a new data directory, so the device starts unpaired, as the pairing
            // script's opening permission dialogs need.
            var dataDir = Path.Combine(Path.GetTempPath(), "sellout-barcode-" + Guid.NewGuid().ToString("N"));
            // The child process runs the brand-004 configuration, pairs with shop 104 and then
            // runs the steps. RunDevice appends "quit".
            var output = office.RunDevice(office.Config("004"), dataDir, office.PairingScript(104).Concat(steps));
            // Each "screen" command's echo starts a chunk, and Skip(1) drops what came before the
            // first one. Each chunk is cut at the next command echo, so screens[i] is the i-th
            // "screen" step's output. The first test's six "screen" steps give indexes 0 to 5.
            return output.Split("> screen").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
        }

        /// <summary>
        /// Keeps the text from the last "screen: " on, so a chunk holding several screens gives the
        /// latest one. A chunk without it makes the range start at -1, which throws.
        /// </summary>
        static string Current(string screen) => screen[screen.LastIndexOf("screen: ")..];

        [Fact]
        public void SerialThenEanOpenConfirm_NoBarcodeSkipsTheSerial_CancelGoesHome()
        {
            // The steps are: open the scanner, scan the datamatrix and then the EAN, then start
            // over and skip the serial and scan the EAN, then start over and cancel.
            var screens = Screens(
                "tap scan_button", "screen",
                "code DATA_MATRIX 1T3K5M7P9", "camera", "screen",
                "code EAN_13 7611608106419", "screen",
                "back", "tap scan_button", "tap button_no_barcode", "screen",
                "code EAN_13 7611608106419", "screen",
                "back", "tap scan_button", "tap scan_button_cancel", "screen");

            var scanner = Current(screens[0]);
            Assert.StartsWith("screen: scanner (over BarcodeScanActivity), looking for EAN_13, DATA_MATRIX", scanner);
            Assert.Contains("image_barcode ImageView image ic_scanner\n", scanner);
            Assert.Contains("button_no_barcode Button \"No datamatrix? Skip this step.\"\n", scanner);
            // The serial is taken: the second step, the EAN.
            var second = Current(screens[1]);
            Assert.Contains("image_barcode ImageView image ic_success_barcode", second);
            Assert.Contains("image_aim ImageView image ic_scanner_target_success", second);
            Assert.Contains("button_no_barcode Button \"No barcode? Skip this step.\"", second);

            var confirm = Current(screens[2]);
            Assert.StartsWith("screen: ConfirmActivity", confirm);
            Assert.Contains("confirm_textfield_reference EditText \"T10641716\"", confirm);
            Assert.Contains("confirm_textfield_serialnumber EditText \"1T3K5M7P9\"", confirm);

            // screens[3] follows "No barcode" and shows the skipped serial step as done.
            Assert.Contains("image_barcode ImageView image ic_success_barcode", Current(screens[3]));
            var noSerial = Current(screens[4]);
            Assert.Contains("confirm_textfield_reference EditText \"T10641716\"", noSerial);
            // Skipping the serial leaves the serial field empty while the EAN still fills the
            // reference.
            Assert.Contains("confirm_textfield_serialnumber EditText \"\"", noSerial);

            Assert.StartsWith("screen: HomeActivity", Current(screens[5]));
        }

        [Fact]
        public void OldFormatSerial_ByDatamatrixOrTypedAfterSkip_AsksForTheCardId()
        {
            // The datamatrix TX123456789 and a different EAN are scanned first. Then a new scan is
            // skipped, and the serial and the card id are typed into two dialogs in turn.
            var screens = Screens(
                "tap scan_button", "code DATA_MATRIX TX123456789", "code EAN_13 7611608171608", "camera", "screen",
                "back", "tap scan_button", "tap button_skip_scan", "screen",
                "dialog TX123456789", "screen",
                "dialog TSCARD000417", "screen");

            var scanned = Current(screens[0]);
            Assert.Contains("confirm_textfield_reference EditText \"T1064171605100\"", scanned);
            Assert.Contains("confirm_textfield_serialnumber EditText \"TX123456789\"", scanned);
            // An old-format serial shows an empty card id field to fill in.
            Assert.Contains("edittext_cardId EditText \"\"", scanned);

            // The dialog titles come from the app's texts through PairingTests.Text. screens[1]
            // follows the skip and shows the serial prompt, and screens[2] follows the typed
            // serial and shows the card id prompt.
            Assert.Contains($"dialog: AlertDialog \"{PairingTests.Text("Global.SerialNumber")}\"", screens[1]);
            Assert.Contains($"dialog: AlertDialog \"{PairingTests.Text("Global.WarrantyCardId")}\"", screens[2]);
            // After the card id, Confirm shows both typed values.
            var typed = Current(screens[3]);
            Assert.StartsWith("screen: ConfirmActivity", typed);
            Assert.Contains("confirm_textfield_serialnumber EditText \"TX123456789\"", typed);
            Assert.Contains("edittext_cardId EditText \"TSCARD000417\"", typed);
        }
    }
}
