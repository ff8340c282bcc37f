// Job "the history of sales" (issue 11): records queued offline on Confirm, then sent from the
// history (SummaryActivity) once the network is back; one is refused, deleted, and the export mailed.
using System.Text.RegularExpressions;
using Xunit;

namespace SellOutApp.Tests.Jobs
{
    [Collection("Device")]
    public class HistoryTests
    {
        /// <summary>
        /// One sale of brand 003 through the card flow (card id typed on skip, datamatrix skipped, a
        /// picture), its reference looked up online, then the serial typed and Confirm tapped offline:
        /// the record is added to pending and Home comes back for the next sale.
        /// </summary>
        static void QueueSale(SellOutApp.Device.Device device, string card, bool cardOffline, string serial)
        {
            foreach (var command in new[]
            {
                "network " + (cardOffline ? "off" : "on"), "tap scan_button", "tap skipButton", "dialog " + card,
                "tap skipButton", "tap take_pictures_button",
                "network on", "type confirm_textfield_reference L37424766", "wait 2100",
                "network off", "type confirm_textfield_serialnumber " + serial, "wait 2100",
                "tap confim_button_confirm", "dialog ok", "wait 700", "dialog ok",
            })
            {
                var output = device.Run(command);
                Assert.False(output.Contains("error"), command + ": " + output + device.Screen());
            }
        }

        static void WaitForHome(SellOutApp.Device.Device device)
        {
            for (var i = 0; i < 50 && !device.Screen().Contains("screen: HomeActivity"); i++)
                Thread.Sleep(200);
        }

        [Fact]
        public void Two_queued_records_are_synced_one_is_refused_deleted_and_the_export_mailed()
        {
            var office = BackOffice.Shared;
            using var device = office.PairedDevice(103);
            WaitForHome(device);
            QueueSale(device, "LGC711000001", false, "58711001"); // card checked at the scan: ready to send
            QueueSale(device, "LGC711000002", true, "58711002");  // card to check before sending
            QueueSale(device, "LGC711000404", true, "58711404");  // a card the back office does not know

            device.Run("network off");
            device.Run("tap home_summary_button");
            var offline = device.Screen();
            Assert.Equal(3, Regex.Matches(offline, "watch_number TextView \"58711(001|002|404)\"").Count);
            Assert.Contains("synchroniseButton Button \"Send all\" color #FFA7B4C6", offline);
            device.Run("network on");
            Assert.Contains("synchroniseButton Button \"Send all\" color #FF1F3A5F", device.Screen());

            var sentBefore = Regex.Matches(office.Output, "manage-sellout.* -> 200").Count;
            device.Run("tap synchroniseButton");
            device.Run("wait 1500");
            var synced = device.Screen();
            Assert.Contains("message \"Some records could not be sent.\"", synced);
            Assert.Matches("(?s)58711404.*syncTextView TextView \"Unknown reference\"", synced);
            Assert.DoesNotContain("58711001", synced);
            Assert.Equal(sentBefore + 2, Regex.Matches(office.Output, "manage-sellout.* -> 200").Count);
            device.Run("dialog ok");
            device.Run("tap segmentedButton2");
            Assert.Equal(2, Regex.Matches(device.Screen(), "watch_number TextView \"58711(001|002)\"").Count);

            device.Run("tap segmentedButton1");
            device.Run("tap productsView 0");
            Assert.Contains("option \"Send the sale\"", device.Screen());
            device.Run("dialog Delete");
            Assert.DoesNotContain("58711404", device.Screen());

            device.Run("tap syncSummaryButton");
            var folder = Regex.Match(device.Screen(), "device: mail to .* with 1 attachment\\(s\\) in (.*)").Groups[1].Value.Trim();
            var csv = File.ReadAllText(Directory.GetFiles(folder, "*.csv").Single());
            Assert.Contains("58711001", csv);
            Assert.Contains("58711002", csv);
            Assert.DoesNotContain("58711404", csv);
        }
    }
}
