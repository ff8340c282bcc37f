/*
 * Checks SettingsWrapper's static brand rules. BrandCodeForEanOrReference maps an EAN or a
 * reference to the brand whose pattern it matches. The card id and old serial patterns depend on
 * the launch brand read from a settings service. WithLaunchBrand swaps in a JsonSettings carrying
 * only launch_brand_code, runs one check, and then removes the custom service again even if the
 * check throws. Because this state is static, the tests share the non-parallel "SettingsWrapper"
 * collection with ConfirmValidationTests.
 */
using Newtonsoft.Json.Linq;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Interfaces;
using System.Text.RegularExpressions;
using Xunit;

namespace SellOutApp.Tests.Core
{
    /// <summary>Tests that touch SettingsWrapper's static state run one at a time in this collection.</summary>
    [CollectionDefinition("SettingsWrapper", DisableParallelization = true)]
    public class SettingsWrapperCollection { }

    /// <summary>
    /// Sharing this collection keeps these tests from running at the same time as other tests that
    /// replace SettingsWrapper's settings service.
    /// </summary>
    [Collection("SettingsWrapper")]
    public class SettingsWrapperTests
    {
        /// <summary>
        /// An ISettingsService whose Properties JObject is set directly, so each test decides which
        /// settings values exist.
        /// </summary>
        class JsonSettings : ISettingsService
        {
            public JObject Properties { get; set; }
        }

        /// <summary>Runs the check with the launch brand read from settings, then puts the lazy default back.</summary>
        static void WithLaunchBrand(string code, Action check)
        {
            // LaunchBrandCode is cleared before the service is swapped so the launch brand is
            // taken from the new settings and not left over from an earlier test.
            SettingsWrapper.LaunchBrandCode = null;
            SettingsWrapper.SetCustomSettingsService(new JsonSettings { Properties = new JObject { ["launch_brand_code"] = code } });
            try { check(); }
            finally { SettingsWrapper.SetCustomSettingsService(null); }
        }

        /// <summary>
        /// Each brand is matched by an EAN starting with its own prefix (for example 7612356… gives
        /// 003) or by its reference shape (for example L1234567A also gives 003). A reference of no
        /// brand, such as X12345678, and a null input both give an empty string, not null.
        /// </summary>
        [Theory]
        [InlineData("7612586123456", "001")]
        [InlineData("O12345678901234", "001")]
        [InlineData("7612819012345", "002")]
        [InlineData("R12345678", "002")]
        [InlineData("7612356123456", "003")]
        [InlineData("L1234567A", "003")]
        [InlineData("7611608123456", "004")]
        [InlineData("T12345678", "004")]
        [InlineData("7612307123456", "005")]
        [InlineData("C12345678901", "005")]
        [InlineData("7612330123456", "006")]
        [InlineData("M123456789", "006")]
        [InlineData("7640113812345", "007")]
        [InlineData("H12345678", "007")]
        [InlineData("X12345678", "")]
        [InlineData(null, "")]
        public void BrandCodeForEanOrReference_gives_the_brand_whose_pattern_matches(string eanOrReference, string code)
        {
            Assert.Equal(code, SettingsWrapper.BrandCodeForEanOrReference(eanOrReference));
        }

        [Theory]
        [InlineData("001", false)]
        [InlineData("002", false)]
        [InlineData("003", true)]
        [InlineData("004", true)]
        [InlineData("005", true)]
        [InlineData("006", true)]
        [InlineData("007", false)]
        public void Card_id_pattern_exists_for_Dorvera_and_the_serial_validation_brands(string code, bool matches)
        {
            // The same 12-character id "AB12CD34EF56" is tried under each launch brand. Only 003
            // to 006 have a card id pattern that accepts it.
            WithLaunchBrand(code, () => Assert.Equal(matches, Regex.IsMatch("AB12CD34EF56", SettingsWrapper.RegexWatchCardId)));
        }

        [Theory]
        [InlineData("001", false)]
        [InlineData("003", false)]
        [InlineData("004", true)]
        [InlineData("005", true)]
        [InlineData("006", true)]
        [InlineData("007", false)]
        public void Old_serial_pattern_exists_for_Syrarex_Evbelor_Dortanor_only(string code, bool matches)
        {
            // "AB123456789", two letters followed by nine digits, matches the old serial pattern
            // only when the launch brand is 004, 005 or 006.
            WithLaunchBrand(code, () => Assert.Equal(matches, Regex.IsMatch("AB123456789", SettingsWrapper.RegexWatchNumberOld)));
        }
    }
}
