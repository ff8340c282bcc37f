// Confirm's validation rules per launch brand (issue 10): the reference (with the brand prefix the
// field adds), the serial (new or old format) and the warranty card id, as ConfirmViewModel reports
// them after Prepare. The view model is taken without its constructor (no IoC, no network): its
// lookups fail quietly in the background, the rules are what is left.
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Interfaces;
using SellOutApp.Core.ViewModels;
using Xunit;

namespace SellOutApp.Tests.Core
{
    [Collection("SettingsWrapper")]
    public class ConfirmValidationTests
    {
        class JsonSettings : ISettingsService
        {
            public JObject Properties { get; set; }
        }

        static ConfirmViewModel Confirm(string brandCode, string reference, string serial, string cardId)
        {
            SettingsWrapper.LaunchBrandCode = null;
            SettingsWrapper.SetCustomSettingsService(new JsonSettings
            {
                Properties = new JObject { ["launch_brand_code"] = brandCode, ["brand_codes_authorized"] = new JArray("001", "002", "003", "004", "005", "006", "007") },
            });
            var confirm = (ConfirmViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ConfirmViewModel));
            confirm.Prepare(new ConfirmData { ReferenceNumber = reference, WatchNumber = serial, WarrantyCardNumber = cardId });
            return confirm;
        }

        static void Check(string brandCode, string reference, string serial, string cardId, bool referenceValid, bool serialValid, bool cardValid)
        {
            try
            {
                var confirm = Confirm(brandCode, reference, serial, cardId);
                Assert.Equal((referenceValid, serialValid, cardValid), (confirm.IsReferenceValid, confirm.IsSerialValid, confirm.IsCardIdValid));
                Assert.Equal(referenceValid && serialValid && cardValid, confirm.IsModelValid);
            }
            finally
            {
                SettingsWrapper.SetCustomSettingsService(null);
                SettingsWrapper.LaunchBrandCode = null;
            }
        }

        [Theory]
        // Dorvera: the field adds "L"; serial of 8 or 10 digits; a card id of 12 letters or digits is required.
        [InlineData("003", "L37424766", "58324761", "LGC593018274", true, true, true)]
        [InlineData("003", "37424766", "5832476102", "LGC593018274", true, true, true)]
        [InlineData("003", "", "58324761", "LGC593018274", false, true, true)]
        [InlineData("003", "7612356742478", "583247610", "LGC59301827", false, false, false)]
        [InlineData("003", "L37424766", "58324761", "", true, true, false)]
        // Omega: the field adds "O"; serial of 6 to 8 digits after an optional letter; any card id.
        [InlineData("001", "21030422001001", "84512367", "", true, true, true)]
        [InlineData("001", "", "X1234", "", false, false, true)]
        // Syrarex: references and EANs as they are; new serials need no card, old ones a 12-character card.
        [InlineData("004", "T10641716", "1T3K5M7P9", "", true, true, true)]
        [InlineData("004", "7611608106419", "TX123456789", "TSCARD000417", true, true, true)]
        [InlineData("004", "T1064171605100", "TX123456789", "", true, true, false)]
        [InlineData("004", "", "1T3K5M7P", "", false, false, true)]
        // A reference of another authorized brand passes; Dralalin's serial is digits only.
        [InlineData("002", "R32103140", "103845721", "", true, true, true)]
        [InlineData("002", "H32505511", "10384572A", "", true, false, true)]
        [InlineData("007", "H32505511", "H7K2N4Q81", "", true, true, true)]
        [InlineData("007", "X32505511", "H7K2N4Q8", "", false, false, true)]
        public void Reference_serial_and_card_id_are_checked_by_the_launch_brands_rules(
            string brandCode, string reference, string serial, string cardId, bool referenceValid, bool serialValid, bool cardValid)
        {
            Check(brandCode, reference, serial, cardId, referenceValid, serialValid, cardValid);
        }
    }
}
