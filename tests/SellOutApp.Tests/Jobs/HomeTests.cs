// Job "the home screen" (issue 6): HomeActivity's controls for brand 003 (in-process) and brand 001
// (child process), the pending-orders badge, a restart keeping the seller name, and the sign-out of
// a device whose shops are all gone elsewhere (BaseApplicationMvxViewModel.ViewAppearing).
using System.Net.Http.Headers;
using System.Text;
using MvvmCross;
using Newtonsoft.Json.Linq;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using SellOutApp.Core.Services.Konnector.DTO;
using SellOutApp.Device;
using Xamarin.Essentials;
using Xunit;
using static SellOutApp.Tests.Jobs.PairingTests;

namespace SellOutApp.Tests.Jobs
{
    [Collection("Device")]
    public class HomeTests
    {
        // The shared back office, with shops the other jobs' tests leave alone (each allows only a
        // few devices).
        readonly BackOffice office = BackOffice.Shared;
        static readonly HttpClient http = new();

        /// <summary>The screen in front now (without those shown before), with its dialogs.</summary>
        static string Now(SellOutApp.Device.Device device)
        {
            var screen = device.Screen();
            return screen[screen.LastIndexOf("screen: ")..];
        }

        /// <summary>A device of brand 003 paired with the shop, once Home is in front (pairing ends after the submit returns).</summary>
        SellOutApp.Device.Device OnHome(int shopId)
        {
            var device = office.PairedDevice(shopId);
            for (var i = 0; i < 50 && !Now(device).StartsWith("screen: HomeActivity"); i++)
                device.Run("wait 200");
            return device;
        }

        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        string Konnector(string path) => $"http://127.0.0.1:{office.KonnectorPort}/api/{path}";

        /// <summary>The back office pairs the running device with more shops (as the app's own pairing
        /// call does); the device keeps the token it answers with.</summary>
        void PairOnBackOffice(params int[] shopIds)
        {
            var tokens = Mvx.IoCProvider.Resolve<ITokenRepository>();
            foreach (var shopId in shopIds)
            {
                var device = tokens.GetDeviceToken();
                var qr = JObject.Parse(office.Qr[shopId]);
                var body = new JObject
                {
                    ["Message"] = qr["Message"], ["Hash"] = qr["Hash"], ["BrandCodes"] = new JArray("004", "005"),
                    ["ShopDevicePair"] = new JObject { ["Guid"] = JObject.Parse((string)qr["Message"])["Guid"], ["DeviceTokenId"] = device.Id, ["DeviceToken"] = JObject.FromObject(device) },
                };
                var answer = http.PostAsync(Konnector("token/device"), new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
                Assert.True(answer.IsSuccessStatusCode);
                var token = JObject.Parse(answer.Content.ReadAsStringAsync().Result)["TokenDTO"].ToObject<TokenDTO>();
                tokens.SaveToken(token);
                device.RefreshToken = token.RefreshToken;
                tokens.SaveDeviceToken(device);
            }
        }

        [Fact]
        public void ControlsChangeWhatTheyShouldTheBadgeCountsQueuedRecordsAndARestartKeepsTheSeller()
        {
            string dataDir;
            using (var device = OnHome(105))
            {
                dataDir = device.DataDir;
                PairOnBackOffice(201, 202);
                // Home appears again: the shops are fetched anew; one of the group 900, by name.
                device.Run("tap home_settings_button");
                device.Run("back");
                var screen = Now(device);
                Assert.Contains("screen: HomeActivity", screen);
                Assert.Contains("[0] \"#100105 - Evbelor Point Madrid\" *", screen);
                Assert.Contains("[1] \"#200201 - Maison Horlogere Lausanne (Syrarex)\"", screen);
                Assert.DoesNotContain("#200202", screen);
                Assert.Matches("home_pending_orders_quantity TextView \"0\" gone", screen);
                Assert.Matches("seller_name_value EditText \"ANNA M.\"", screen);

                device.Run("pick pos_name_value_spinner 1");
                Assert.Equal(201, Mvx.IoCProvider.Resolve<IShopRepository>().Selected.Id);

                // Brand 003: sales within the last 7 days; the warranty date follows the sales date,
                // up to 30 days after it.
                device.Run("tap sales_date_value");
                Assert.Contains($"message \"{Day(-7)} .. {Day(0)}\"", Now(device));
                device.Run("dialog " + Day(-3));
                screen = Now(device);
                var sold = DateTime.Today.AddDays(-3).ToString("D");
                Assert.Contains($"sales_date_value TextView \"{sold}\"", screen);
                Assert.Contains($"warranty_date_value TextView \"{sold}\"", screen);
                device.Run("tap warranty_date_value");
                Assert.Contains($"message \"{Day(-3)} .. {Day(27)}\"", Now(device));
                device.Run("dialog " + Day(-1));
                Assert.Contains($"warranty_date_value TextView \"{DateTime.Today.AddDays(-1):D}\"", Now(device));

                // A record not sent and one sent: the badge shows 1 when Home appears again.
                var records = Mvx.IoCProvider.Resolve<ISellOutDataRepository>();
                records.Save(new SellOutData { TransactionId = "home-queued", SyncStatus = SyncStatus.Pending, Metadata = new Dictionary<string, string>() }).Wait();
                records.Save(new SellOutData { TransactionId = "home-sent", SyncStatus = SyncStatus.Sent, Metadata = new Dictionary<string, string>() }).Wait();
                device.Run("tap home_summary_button");
                Assert.Contains("screen: SummaryActivity", Now(device));
                device.Run("back");
                Assert.Matches("home_pending_orders_quantity TextView \"1\"\r?\n", Now(device));

                device.Run("type seller_name_value Maria K.");

                // The camera permission taken back in the phone's settings: no scan, an alert.
                DeviceHooks.SetPermission("Camera", PermissionStatus.Denied);
                device.Run("tap scan_button");
                Assert.Contains($"message \"{Text("Global.NoCameraPermissions")}\"", Now(device));
            }

            using var again = SellOutApp.Device.Device.Start(new DeviceOptions { ConfigFile = office.Config(), DataDir = dataDir });
            Assert.Contains("seller_name_value EditText \"MARIA K.\"", Now(again));
            again.Run("dialog ok"); // Home asks for the camera again: granted.
        }

        [Fact]
        public void DeviceWhoseShopsAreAllGoneIsSignedOutWithItsRecordsDeleted()
        {
            using var device = OnHome(107);
            var records = Mvx.IoCProvider.Resolve<ISellOutDataRepository>();
            records.Save(new SellOutData { TransactionId = "home-left", SyncStatus = SyncStatus.Pending }).Wait();
            var tokens = Mvx.IoCProvider.Resolve<ITokenRepository>();
            var unpair = new HttpRequestMessage(HttpMethod.Delete, Konnector($"pairs/devices/{tokens.GetDeviceToken().Id}/shops/107"));
            unpair.Headers.Authorization = new AuthenticationHeaderValue("Bearer", tokens.GetToken().AccessToken);
            Assert.True(http.Send(unpair).IsSuccessStatusCode);

            // Away from the app and back: Home appears, finds no shop and signs out.
            device.Run("back");
            device.Run("launch");

            Assert.Matches("^screen: LoginActivity", Now(device));
            Assert.Empty(records.GetSellOuts());
            Assert.Null(tokens.GetDeviceToken());
        }

        [Fact]
        public void Brand001ShowsTheSellerInCapitalsDeactivatesOnReturnAndOffersTwoScanTypes()
        {
            var dataDir = Path.Combine(Path.GetTempPath(), "sellout-home-001-" + Guid.NewGuid().ToString("N")[..8]);
            var output = office.RunDevice(office.Config("001"), dataDir, office.PairingScript(101).Concat(new[]
            {
                "pick scan_type_value 1", "screen", "tap scan_button", "screen",
            }));

            Assert.Matches("seller_name_value EditText \"ANNA M.\" .*disabled", output);
            Assert.Contains("\"sellerName\": \"ANNA M.\"", File.ReadAllText(Path.Combine(dataDir, "shared_prefs", "preferences.json")));
            Assert.Contains($"scan_button Button \"{Text("Home.DeactivateWarranty")}\"", output);
            Assert.Contains($"dialog: AlertDialog \"{Text("Home.ScanTypePrompt")}\"", output);
            Assert.Contains($"option \"{Text("Home.Ocr")}\"\n  option \"{Text("Home.QRCode")}\"", output.Replace("\r", ""));
        }
    }
}
