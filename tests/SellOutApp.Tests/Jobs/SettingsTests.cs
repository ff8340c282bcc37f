// Job "settings" (issue 12): every row of SettingsActivity once: the user, clear history, pair
// another shop (Settings reached again shows it), terms of use and privacy notice, then unpair one
// of two shops and the last.
using MvvmCross;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using SellOutApp.Device;
using Xunit;
using static SellOutApp.Tests.Jobs.PairingTests;

namespace SellOutApp.Tests.Jobs
{
    [Collection("Device")]
    public class SettingsTests : IClassFixture<OwnBackOffice>
    {
        readonly BackOffice office;
        public SettingsTests(OwnBackOffice own) => office = own.Office;

        [Fact]
        public void EveryRowOnceThenUnpairingTheLastShopLandsOnLogin()
        {
            string dataDir;
            using (var paired = office.PairedDevice(103))
                dataDir = paired.DataDir;
            // Started again: Home is the first screen, so Settings is still under it when reached again.
            using var device = SellOutApp.Device.Device.Start(new DeviceOptions { ConfigFile = office.Config("003"), DataDir = dataDir });
            Until(device, "screen: HomeActivity");
            var records = Mvx.IoCProvider.Resolve<ISellOutDataRepository>();
            records.Save(new SellOutData { TransactionId = "sent-1", SyncStatus = SyncStatus.Sent }).Wait();
            records.Save(new SellOutData { TransactionId = "pending-1", SyncStatus = SyncStatus.Pending }).Wait();

            device.Run("tap home_settings_button");
            var screen = device.Screen();
            Assert.Contains("screen: SettingsActivity", screen);
            Assert.Contains("UsernameLabel TextView \"Anna M.\"", screen);
            Assert.Contains("EmailLabel TextView \"anna@example.com\"", screen);
            Assert.Contains("settingsShopNameTextView TextView \"#100103 - Dorvera Boutique Paris\"", screen);
            Assert.Contains("settingsShopBrandLogo ImageView image cytador", screen);

            // Clear history asks first, then deletes the sent records only.
            device.Run("tap titleLable 0");
            Assert.Contains($"dialog: AlertDialog \"{Text("Settings.ClearHistoryPrompt")}\"", device.Screen());
            Assert.Equal("", device.Run("dialog " + Text("Settings.ClearHistoryAction")));
            Assert.Equal(new[] { "pending-1" }, records.GetSellOuts().Select(r => r.TransactionId));

            device.Run("tap titleLable 2");
            device.Run("tap titleLable 3");
            screen = device.Screen();
            Assert.Contains("device: browser https://legal.example/terms-of-use", screen);
            Assert.Contains("device: browser https://legal.example/privacy-notice", screen);

            // Pair another shop: the scanner, and the stored token pairs it at once.
            device.Run("camera");
            device.Run("tap titleLable 1");
            Assert.Contains("screen: scanner (over ScanLoginActivity)", device.Screen());
            device.Run("code QR_CODE " + office.Qr[104]);
            Until(device, "Syrarex Store Milano");
            device.Run("tap home_settings_button");
            screen = device.Screen();
            Assert.Contains("screen: SettingsActivity", screen);
            Assert.Contains("\"#100104 - Syrarex Store Milano\"", screen);
            Assert.Contains("settingsShopBrandLogo ImageView image alleren", screen);

            // Unpair 104 (asked first): the list is rebuilt with 103 only.
            device.Run("tap settingsShopUnpairImageView 1");
            Assert.Contains(Text("Settings.UnpairPrompt").Replace("{0}", "Syrarex Store Milano"), device.Screen());
            device.Run("dialog " + Text("Settings.UnpairAction"));
            screen = Until(device, s => !s.Contains("Syrarex Store Milano"));
            Assert.Contains("screen: SettingsActivity", screen);
            Assert.DoesNotContain("Syrarex Store Milano", screen);
            Assert.Contains("\"#100103 - Dorvera Boutique Paris\"", screen);
            Assert.Matches(@"DELETE \S+/api/pairs/devices/\d+/shops/104 -> 200", office.Output);

            // Unpairing the last shop clears the tokens and lands on Login.
            device.Run("tap settingsShopUnpairImageView");
            device.Run("dialog " + Text("Settings.UnpairAction"));
            Assert.Contains("screen: LoginActivity", Until(device, "screen: LoginActivity"));
            Assert.Matches(@"DELETE \S+/api/pairs/devices/\d+/shops/103 -> 200", office.Output);
            // The tokens are gone: pairing again asks for the form.
            device.Run("tap login_button");
            device.Run("code QR_CODE " + office.Qr[103]);
            Assert.Contains("firstnameFieldEdit EditText \"\"", Until(device, "screen: LoginFormActivity"));
        }
    }
}
