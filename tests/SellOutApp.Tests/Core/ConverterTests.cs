/*
 * Tests ConfirmData.ToSellOutData and the ToTransactionalData of its result, all on one fixed scan
 * from Scan, where only the card and serial validation flags, the resolved reference and IsReturn
 * change between cases. The checks cover which SyncStatus is chosen for each brand code, how the
 * transaction id is built, which reference is sent as the material number, and how a return is
 * encoded.
 */
using SellOutApp.Core.Model;
using Xunit;

namespace SellOutApp.Tests.Core
{
    public class ConverterTests
    {
        /// <summary>
        /// The shop id 42, the brand 003, the scan time and the EAN-style ReferenceNumber are fixed
        /// here because the transaction id and material number assertions below depend on them.
        /// </summary>
        static ConfirmData Scan(bool cardValidated = false, string retrieved = null, bool? serialValidated = null) => new ConfirmData
        {
            SelectedShop = new Shop { Id = 42, Name = "Shop", ERPNumber = "E42", Brand = new Brand { Code = "003" } },
            ScanTime = new DateTime(2024, 3, 5, 14, 7, 9, DateTimeKind.Local),
            ReferenceNumber = "7612356123456",
            RetrivedMaterialNr = retrieved,
            WatchNumber = "12345678",
            IsWatchNumberValidated = serialValidated,
            WarrantyCardNumber = "ab12cd34ef56",
            WarrantyCardValidated = cardValidated,
        };

        /// <summary>
        /// The rows show each brand's rule. For 003 only the card's validation counts: row two is
        /// Pending with no resolved reference and no serial check. For 004 the card does not count,
        /// but the resolved reference and a serial check of true are both needed, and a null check
        /// gives PendingValidation. For 001 the status is Pending with nothing validated.
        /// </summary>
        [Theory]
        [InlineData("003", false, "L1234567A", true, SyncStatus.PendingValidation)] // card not validated
        [InlineData("003", true, null, null, SyncStatus.Pending)]
        [InlineData("004", true, "T12345678", null, SyncStatus.PendingValidation)] // serial not checked
        [InlineData("004", true, null, true, SyncStatus.PendingValidation)]        // reference not resolved
        [InlineData("004", false, "T12345678", true, SyncStatus.Pending)]
        [InlineData("001", false, null, null, SyncStatus.Pending)]                 // brand without validation
        public void ToSellOutData_status_is_PendingValidation_only_when_validation_is_needed(string brandCode, bool cardValidated, string retrieved, bool? serialValidated, SyncStatus expected)
        {
            Assert.Equal(expected, Scan(cardValidated, retrieved, serialValidated).ToSellOutData(brandCode).SyncStatus);
        }

        [Fact]
        public void ToSellOutData_transaction_id_is_shop_brand_and_scan_time()
        {
            // The expected id is the shop id 42, then the brand code 003, then the scan time as
            // day, month and year digits followed by hour, minute and second digits, with no
            // separators.
            Assert.Equal("4200305032024140709", Scan().ToSellOutData("003").TransactionId);
        }

        [Fact]
        public void ToTransactionalData_sends_the_resolved_reference()
        {
            var sellOut = Scan(retrieved: "L1234567A").ToSellOutData("003");

            // MaterialNr takes the resolved RetrivedMaterialNr "L1234567A", not the scanned EAN
            // held in ReferenceNumber.
            Assert.Equal("L1234567A", sellOut.ToTransactionalData("dev", "phone", "code").MaterialNr);
        }

        /// <summary>
        /// A sale gives quantity 1 and transaction type 1. A return gives quantity -1 and
        /// transaction type 12.
        /// </summary>
        [Theory]
        [InlineData(false, 1, 1)]
        [InlineData(true, -1, 12)]
        public void ToTransactionalData_return_has_quantity_minus_one_and_type_12(bool isReturn, int quantity, int tranType)
        {
            var scan = Scan();
            // IsReturn is set after Scan because Scan takes no parameter for it.
            scan.IsReturn = isReturn;

            var data = scan.ToSellOutData("003").ToTransactionalData("dev", "phone", "code");

            Assert.Equal((quantity, tranType), (data.Quantity, data.SellOutTranType_Id));
        }
    }
}
