// The history's sync rules (SummaryViewModel): CheckValidity's branches per brand and ChangeStatus'
// turn on a conflict, run through the app as the device starts it (its IoC, its store, its
// Konnector client) against the back office.
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using SellOutApp.Core.Model;
using SellOutApp.Core.Repository;
using SellOutApp.Core.ViewModels;
using SellOutApp.Tests.Jobs;
using Xunit;

namespace SellOutApp.Tests.Core
{
    /// <summary>A brand-003 device paired with shop 103, for the class's tests.</summary>
    public sealed class PairedDeviceFixture : IDisposable
    {
        /// <summary>
        /// The device is paired with shop 103 through the shared back office, so the pairings and
        /// sales it makes stay visible to every class that uses BackOffice.Shared. PairedDevice's
        /// default brand is "003".
        /// </summary>
        public SellOutApp.Device.Device Device { get; } = BackOffice.Shared.PairedDevice(103);

        /// <summary>
        /// xUnit builds this fixture once for the class and disposes it after the class's last
        /// test, so all of SyncRulesTests' tests share one device.
        /// </summary>
        public PairedDeviceFixture()
        {
            // Polls at most 50 times, 200 ms apart, so it waits about 10 seconds for Home. If Home
            // never shows, the constructor still returns and the tests run anyway.
            for (var i = 0; i < 50 && !Device.Screen().Contains("screen: HomeActivity"); i++)
                Thread.Sleep(200);
        }

        public void Dispose() => Device.Dispose();
    }

    /// <summary>
    /// Classes in the same xUnit collection run one after another, not in parallel. That matters
    /// here because the tests share the device, its network switch and the static Mvx IoC
    /// container.
    /// </summary>
    [Collection("Device")]
    public class SyncRulesTests : IClassFixture<PairedDeviceFixture>
    {
        readonly SellOutApp.Device.Device device;

        public SyncRulesTests(PairedDeviceFixture fixture) => device = fixture.Device;

        /// <summary>Runs the app's code on its UI thread, as the screen would.</summary>
        static Task OnUi(Func<Task> action) => MvxMainThread.RunAsync(async () => { await action(); return true; });

        /// <summary>
        /// Builds a record that is not yet validated. IsMaterialNrResolved is true exactly when a
        /// reference is given, so a null reference yields an unresolved record, as the theory's
        /// "not checked" row needs. Shop defaults to 103, the paired shop.
        /// </summary>
        static SellOutData Record(string id, string brandCode, string reference, string serial, int quantity = 1, int shopId = 103) => new()
        {
            TransactionId = id, BrandCode = brandCode, MaterialNr = reference, ResolvedMaterialNr = reference,
            IsMaterialNrResolved = reference != null, SerialNr = serial, Quantity = quantity, ShopId = shopId,
            Date = DateTime.Today, CreatedDate = DateTime.Now, WarrantyDate = DateTime.Today,
            Metadata = new Dictionary<string, string>(), SyncStatus = SyncStatus.PendingValidation,
        };

        /// <summary>
        /// Each row gives the brand, the card, the reference, the serial, whether the device is
        /// online, then the expected SyncStatus and IsSerialNumberValidated.
        /// </summary>
        [Theory]
        // 003: the card's watch against the record
        [InlineData("003", "LGC847261930", "L37424766", "5832476102", true, SyncStatus.Pending, null)]
        [InlineData("003", "LGC847261930", "L37424766", "58324761", true, SyncStatus.PendingConfirmation, null)]
        [InlineData("003", "LGC000000404", "L37424766", "58324761", true, SyncStatus.ErrorNotResolvable, null)]
        [InlineData("003", "LGC847261930", "L37424766", "5832476102", false, SyncStatus.PendingValidation, null)]
        // 004: the serial's reference against the resolved reference
        [InlineData("004", null, "T10641716", "1T3K5M7P9", true, SyncStatus.Pending, true)]
        [InlineData("004", null, "T1064171605100", "1T3K5M7P9", true, SyncStatus.PendingConfirmation, false)]
        [InlineData("005", null, "C0334071160510", "C5A8E2B00", true, SyncStatus.ErrorNotResolvable, false)]
        [InlineData("006", null, "M04250735", "M6B9D3F20", false, SyncStatus.PendingValidation, null)]
        [InlineData("004", null, null, "1T3K5M7P9", true, SyncStatus.PendingValidation, null)] // reference not resolved: not checked
        // brands without a check keep their status
        [InlineData("007", null, "H32505511", "H7K2N4Q81", true, SyncStatus.PendingValidation, null)]
        public async Task CheckValidity_sets_the_status_from_the_warranty_service(string brandCode, string card, string reference, string serial, bool online, SyncStatus status, bool? serialValidated)
        {
            // A fresh id for each row lets the Single lookup below find exactly this row's record,
            // even though the store is shared and keeps earlier rows' records.
            var sellOut = Record("check" + Guid.NewGuid().ToString("N"), brandCode, reference, serial);
            sellOut.WarrantyCardNumber = card;
            // Rows with online false expect the status to stay PendingValidation.
            device.Run("network " + (online ? "on" : "off"));
            try
            {
                // IoCConstruct builds a new SummaryViewModel with its dependencies from the
                // container. The call runs through OnUi, so it executes on the main thread.
                await OnUi(() => Mvx.IoCProvider.IoCConstruct<SummaryViewModel>().CheckValidity(sellOut));
            }
            finally
            {
                // Restoring the network in finally keeps a failing row from leaving the shared
                // device offline for the tests that follow.
                device.Run("network on");
            }

            Assert.Equal((status, serialValidated), (sellOut.SyncStatus, sellOut.IsSerialNumberValidated));
            // Reading the record back from the repository checks that CheckValidity persisted the
            // status, not only set it in memory.
            var stored = Mvx.IoCProvider.Resolve<ISellOutDataRepository>().GetSellOuts().Single(s => s.TransactionId == sellOut.TransactionId);
            Assert.Equal(status, stored.SyncStatus);
        }

        [Fact]
        public async Task A_conflict_turns_a_sale_into_a_return_and_back_and_keeps_it_pending_other_errors_stay()
        {
            var repository = Mvx.IoCProvider.Resolve<ISellOutDataRepository>();
            // SyncAll keys the store by TransactionId with ToDictionary, which throws on duplicate
            // keys. The fixed ids "sold", "sale" and the rest from an earlier run would collide,
            // so the store is cleared first.
            await repository.DeleteAll();
            // "ddHHmmss" gives eight digits. Replacing the first digit with 5, 4 or 3 makes three
            // different serials that share a time-based tail, so a rerun against the shared back
            // office uses serials it has not seen.
            var serial = DateTime.Now.ToString("ddHHmmss");
            var soldSerial = "5" + serial[1..];
            var deviceId = Mvx.IoCProvider.Resolve<ITokenRepository>().GetDeviceToken().Id.ToString();
            // Each sync builds a new view model, prepares it with the device token id, awaits the
            // whole SynchroniseAllCommand, then snapshots the store.
            async Task<Dictionary<string, SellOutData>> SyncAll()
            {
                await OnUi(() =>
                {
                    var summary = Mvx.IoCProvider.IoCConstruct<SummaryViewModel>();
                    summary.Prepare(new ShopUserData { DeviceTokenId = deviceId });
                    return ((IMvxAsyncCommand)summary.SynchroniseAllCommand).ExecuteAsync();
                });
                return repository.GetSellOuts().ToDictionary(s => s.TransactionId);
            }
            var first = Record("sold", "003", "L37424766", soldSerial);
            first.SyncStatus = SyncStatus.Pending;
            await repository.Save(first);
            // Sending this sale first makes the back office know soldSerial as sold, which
            // produces the 409 for "sale" below.
            Assert.Equal(SyncStatus.Sent, (await SyncAll())["sold"].SyncStatus);

            foreach (var record in new[]
            {
                Record("sale", "003", "L37424766", soldSerial, 1),       // already sold: 409
                Record("return", "003", "L37424766", "4" + serial[1..], -1), // never sold: 409
                Record("other", "003", "L37424766", "3" + serial[1..], 1, shopId: 101), // a shop not paired: 403
            })
            {
                // Pending together with a validated card lets these records go straight to upload.
                record.SyncStatus = SyncStatus.Pending;
                record.WarrantyCardValidated = true;
                await repository.Save(record);
            }
            var synced = await SyncAll();

            // A 409 flips the quantity, 1 to -1 for the already-sold sale and -1 to 1 for the
            // return, and the record stays Pending. The 403 leaves the quantity as it was and sets
            // ErrorNotAuthorized.
            Assert.Equal((SyncStatus.Pending, -1), (synced["sale"].SyncStatus, synced["sale"].Quantity));
            Assert.Equal((SyncStatus.Pending, 1), (synced["return"].SyncStatus, synced["return"].Quantity));
            Assert.Equal((SyncStatus.ErrorNotAuthorized, 1), (synced["other"].SyncStatus, synced["other"].Quantity));
        }

        [Fact]
        public async Task Without_a_token_the_upload_is_refused_as_not_authorised()
        {
            var tokens = Mvx.IoCProvider.Resolve<ITokenRepository>();
            // Both tokens are kept here so the finally block can put them back.
            var (token, deviceToken) = (tokens.GetToken(), tokens.GetDeviceToken());
            var sellOut = Record("notoken", "003", "L37424766", "58324761");
            sellOut.SyncStatus = SyncStatus.Pending;
            // Starting at Pending makes the assertion fail if the UI callback never assigns a
            // result.
            var status = SyncStatus.Pending;
            tokens.ClearAllTokens();
            try
            {
                await OnUi(async () =>
                {
                    var summary = Mvx.IoCProvider.IoCConstruct<SummaryViewModel>();
                    summary.Prepare(new ShopUserData { DeviceTokenId = deviceToken.Id.ToString() });
                    // SynchronisePendingUpload returns the status directly, so the record is never
                    // saved to the store.
                    status = await summary.SynchronisePendingUpload(sellOut);
                });
            }
            finally
            {
                // Restoring both tokens keeps the shared device authorised for later tests, even
                // if the upload throws.
                tokens.SaveToken(token);
                tokens.SaveDeviceToken(deviceToken);
            }

            Assert.Equal(SyncStatus.ErrorNotAuthorized, status);
        }
    }
}
