// Job "confirm and send a sale" (issue 10): brand 003 in-process, on a back office of its own (the
// sales it holds are this class's). Confirm is reached by the QR flow (card LGC847261930 carries
// watch 5832476102, reference L37424766), then the picture.
using MvvmCross;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using Xunit;

namespace SellOutApp.Tests.Jobs
{
    public sealed class ConfirmOffice : IDisposable
    {
        public BackOffice Office { get; } = new BackOffice();
        public void Dispose() => Office.Dispose();
    }

    [Collection("Device")]
    public class ConfirmTests : IClassFixture<ConfirmOffice>
    {
        const string Sale = "shop 103, L37424766 serial 5832476102, card LGC847261930";
        readonly BackOffice office;

        public ConfirmTests(ConfirmOffice fixture) => office = fixture.Office;

        static string Run(SellOutApp.Device.Device device, params string[] commands)
            => string.Concat(commands.Select(device.Run));

        /// <summary>From Home to Confirm by the QR flow: the card's QR code (online, the back office knows
        /// its watch), or offline the card unchecked, the watch's datamatrix and Confirm (no reference
        /// lookup).</summary>
        static string ToConfirm(SellOutApp.Device.Device device, bool offlineCard = false)
        {
            // Home may still be loading its shops (a loading dialog): a moment first.
            var said = Run(device, "wait 1000", "location 46.2044 6.1432", offlineCard ? "network off" : "",
                "tap scan_button", "code QR_CODE https://warranty.example.com/card?code=LGC847261930",
                offlineCard ? "code DATA_MATRIX 0107612356742478215832476102<GS>240L37424766" : "",
                "tap take_pictures_button", "wait 1500");
            var screen = device.Screen();
            Assert.True(said == "", said + screen);
            return screen;
        }

        static List<SellOutData> Stored() => Mvx.IoCProvider.Resolve<ISellOutDataRepository>().GetSellOuts().ToList();

        [Fact]
        public void ScannedSaleIsSentAndThe409OffersAReturnThatIsSentAsReturn()
        {
            using var device = office.PairedDevice(103);

            var screen = ToConfirm(device);
            Assert.Contains("screen: ConfirmActivity", screen);
            Assert.Contains("confirm_textfield_reference EditText \"L37424766\"", screen);
            Assert.Contains("confirm_textfield_serialnumber EditText \"5832476102\"", screen);
            Assert.Contains("edittext_cardId EditText \"LGC847261930\" disabled", screen);

            // An empty reference is refused: its error shows and confirming sends nothing.
            Run(device, "type confirm_textfield_reference", "wait 2500", "tap confim_button_confirm", "wait 500");
            screen = device.Screen();
            Assert.Contains("confirm_label_error_reference TextView \"Invalid reference\" color #FF1F3A5F\n", screen.Replace("\r", ""));
            Assert.Contains("screen: ConfirmActivity", screen);
            Assert.DoesNotContain(Sale, office.Output);

            Run(device, "type confirm_textfield_reference L37424766", "wait 3000", "tap confim_button_confirm", "wait 800");
            screen = device.Screen();
            Assert.Contains("screen: HomeActivity", screen);
            Assert.Contains("The sale was recorded.", screen);
            Assert.Contains("sale #", office.Output);
            Assert.Contains(Sale, office.Output);
            var sent = Assert.Single(Stored());
            Assert.Equal((SyncStatus.Sent, 1, 46.2044), (sent.SyncStatus, sent.Quantity, sent.Latitude));

            // The same watch again: the back office answers 409, the app offers a return.
            Run(device, "dialog ok");
            ToConfirm(device);
            Run(device, "tap confim_button_confirm", "wait 500");
            Assert.Contains("This watch is already recorded as sold", device.Screen());
            Run(device, "dialog Record a return", "wait 800");
            screen = device.Screen();
            Assert.Contains("screen: HomeActivity", screen);
            Assert.Contains("The return was recorded.", screen);
            Assert.Contains("return #", office.Output);

            // The access token has expired and the back office no longer knows the refresh token: the
            // refusal, with no error list, still offers to keep the sale.
            Run(device, "dialog ok");
            ToConfirm(device);
            var tokens = Mvx.IoCProvider.Resolve<ITokenRepository>();
            var deviceToken = tokens.GetDeviceToken();
            deviceToken.RefreshToken = "forgotten";
            tokens.SaveDeviceToken(deviceToken);
            tokens.SaveToken(new SellOutApp.Core.Services.Konnector.DTO.TokenDTO { AccessToken = "old", RefreshToken = "forgotten", ExpireDate = DateTime.Now.AddMinutes(-1) });
            var posted = office.Output.Split("manage-sellout").Length;
            Run(device, "tap confim_button_confirm", "wait 500");
            Assert.Contains("Do you want to keep the record and send it later?", device.Screen());
            Assert.Contains("/api/token/device/refresh -> 401", office.Output);
            Assert.Equal(posted, office.Output.Split("manage-sellout").Length);
        }

        [Theory]
        [InlineData(false, "The phone is offline", SyncStatus.Pending)]
        [InlineData(true, "The service is not available", SyncStatus.PendingValidation)]
        public void OfflineOrUnvalidatedSaleIsQueuedNotPosted(bool offlineCard, string reason, SyncStatus status)
        {
            using var device = office.PairedDevice(103);
            var posted = office.Output.Split("manage-sellout").Length;

            ToConfirm(device, offlineCard);
            // Offline at confirm; or offline since the card, which could not be checked while scanning,
            // and with no reference lookup the brand is the reference's.
            Run(device, offlineCard ? "" : "network off", "tap confim_button_confirm", "wait 500");
            Assert.Contains("Do you want to keep the record and send it later?", device.Screen());
            Run(device, "dialog Add to pending", "wait 800", "network on");

            var screen = device.Screen();
            Assert.Contains("screen: HomeActivity", screen);
            Assert.Contains($"dialog: AlertDialog \"{reason}\"", screen);
            Assert.Contains("The record was added to the pending list.", screen);
            Assert.Equal(posted, office.Output.Split("manage-sellout").Length);
            var queued = Assert.Single(Stored());
            Assert.Equal((status, "5832476102", 6.1432), (queued.SyncStatus, queued.SerialNr, queued.Longitude));
        }

        [Fact]
        public void WatchOfABrandNoneOfTheShopsSellsIsRefusedAndDiscardGoesHome()
        {
            using var device = office.PairedDevice(104);

            ToConfirm(device);
            Run(device, "tap confim_button_confirm", "wait 500");
            var screen = device.Screen();
            Assert.Contains("dialog: AlertDialog \"Not sent\"", screen);
            Assert.Contains("None of your shops sells this brand.", screen);

            Run(device, "dialog ok", "tap confirm_button_report_watch_problem");
            Assert.Contains("screen: HomeActivity", device.Screen());
            Assert.Empty(Stored());
        }
    }
}
