// Job "record sales one after another" (issue 14): brand 005 (ScanType.Barcode) on the device as a
// child process, on a back office of its own: two barcode sales in one run of the app, each shown
// on Confirm with its own serial and sent.
using Xunit;

namespace SellOutApp.Tests.Jobs
{
    [Collection("Device")]
    public class SalesInARowTests : IClassFixture<OwnBackOffice>
    {
        readonly BackOffice office;
        public SalesInARowTests(OwnBackOffice own) => office = own.Office;

        static string[] Sale(string serial) => new[]
        {
            "tap scan_button", "code DATA_MATRIX " + serial, "code EAN_13 7612307334073", "screen",
            "tap confim_button_confirm", "wait 800", "dialog ok",
        };

        [Fact]
        public void TheSecondSaleShowsAndSendsItsOwnWatch()
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "sellout-row-" + Guid.NewGuid().ToString("N"));
            var output = office.RunDevice(office.Config("005"), dataDir,
                office.PairingScript(105).Append("wait 1000").Concat(Sale("C7Q1W3E5R")).Concat(Sale("C9Z8Y7X6W")));

            var second = output.Split("> screen")[2].Split("\n> ")[0];
            second = second[second.LastIndexOf("screen: ")..];
            Assert.StartsWith("screen: ConfirmActivity", second);
            Assert.Contains("confirm_textfield_serialnumber EditText \"C9Z8Y7X6W\"", second);
            Assert.Contains("sale #1: shop 105, C0334071160510 serial C7Q1W3E5R", office.Output);
            Assert.Contains("sale #2: shop 105, C0334071160510 serial C9Z8Y7X6W", office.Output);
        }
    }
}
