// Job "pair the phone with a shop" (issue 5): Login, the pairing scanner, the form and its field
// rules, Konnector's api/token/device, then Home; a second shop through Settings > Pair POS; an
// error answer. An own back office: each shop allows only a few devices.
using Newtonsoft.Json.Linq;
using Xunit;

namespace SellOutApp.Tests.Jobs
{
    /// <summary>
    /// Both test classes in this file join the "Device" collection, which keeps their tests from
    /// running alongside other collections' device tests. The OwnBackOffice fixture is made once
    /// for the class, so all four tests share one back office and its Output log.
    /// </summary>
    [Collection("Device")]
    public class PairingTests : IClassFixture<OwnBackOffice>
    {
        readonly BackOffice office;
        public PairingTests(OwnBackOffice own) => office = own.Office;

        /// <summary>
        /// Reads the English locale file anew on each call and gives the string under the key, so
        /// the assertions follow the app's own wording. Other job tests import it through using
        /// static.
        /// </summary>
        internal static string Text(string key) =>
            (string)JObject.Parse(File.ReadAllText(Path.Combine(BackOffice.Root, "001_SellOutAppCore", "src", "Locales", "en.json")))[key];

        /// <summary>The screen once it shows the text (a loaded machine may answer slowly), at most 30 s.</summary>
        internal static string Until(SellOutApp.Device.Device device, string text) => Until(device, s => s.Contains(text));

        /// <summary>
        /// Checks the screen once before any wait, then waits 500 ms per round. That is at most 60
        /// waits, so 61 checks. On time-out it returns the last screen unchanged, so the caller's
        /// own assertion is what fails.
        /// </summary>
        internal static string Until(SellOutApp.Device.Device device, Func<string, bool> shows)
        {
            var screen = device.Screen();
            for (var waited = 0; !shows(screen) && waited < 30_000; waited += 500)
            {
                device.Run("wait 500");
                screen = device.Screen();
            }
            return screen;
        }

        /// <summary>
        /// Single throws unless exactly one line matches. The space after the id keeps it from
        /// matching a longer id that begins with it.
        /// </summary>
        static string Field(string screen, string id) =>
            screen.Split('\n').Single(l => l.TrimStart().StartsWith(id + " "));

        /// <summary>
        /// Split gives one piece more than there are posts logged: two posts give 3. Only the
        /// differences between two calls are compared, so the extra piece cancels out.
        /// </summary>
        int Posts() => office.Output.Split("/api/token/device ").Length;

        [Fact]
        public void FormRefusesBadFieldsThenPairsTwoShopsTheSecondFromSettingsAtOnce()
        {
            using var device = SellOutApp.Device.Device.Start(new SellOutApp.Device.DeviceOptions { ConfigFile = office.Config() });
            // Every command must print nothing; printed output would mean the step went wrong.
            foreach (var command in office.PairingScript(103).Take(4))
                Assert.Equal("", device.Run(command));
            Assert.Contains("device: vibrate", device.Screen());
            // This is the baseline for the comparison after the loop. No refused form may reach
            // api/token/device.
            var posted = Posts();

            // Empty fields, then (each field valid first) a name with #, with @, with two spaces, a malformed e-mail.
            Assert.Equal("", device.Run("tap submitButton"));
            var screen = device.Screen();
            Assert.Contains("screen: LoginFormActivity", screen);
            foreach (var error in new[] { "firstnameError", "lastnameError", "emailError" })
                Assert.DoesNotContain(" gone", Field(screen, error));
            // Typing the valid value first hides that field's error. So the error seen after the
            // bad value and the submit comes from that bad value alone.
            foreach (var (field, good, bad) in new[] { ("firstname", "Anna", "Anna#"), ("firstname", "Anna", "an@na"), ("lastname", "Muster", "Mus  ter"), ("email", "anna@example.com", "anna.example.com") })
            {
                device.Run($"type {field}FieldEdit {good}");
                Assert.EndsWith(" gone", Field(device.Screen(), field + "Error").TrimEnd());
                device.Run($"type {field}FieldEdit {bad}");
                device.Run("tap submitButton");
                screen = device.Screen();
                Assert.Contains("screen: LoginFormActivity", screen);
                Assert.DoesNotContain(" gone", Field(screen, field + "Error"));
            }
            Assert.Equal(posted, Posts());

            // Runs the rest of the script without its last command. The test taps submitButton
            // itself, once the e-mail error is checked hidden.
            foreach (var command in office.PairingScript(103).Skip(4).SkipLast(1))
                Assert.Equal("", device.Run(command));
            Assert.EndsWith("gone", Field(device.Screen(), "emailError").TrimEnd());
            Assert.Equal("", device.Run("tap submitButton"));
            screen = Until(device, "screen: HomeActivity");
            Assert.Contains("screen: HomeActivity", screen);
            Assert.Contains("[0] \"#100103 - Dorvera Boutique Paris\" *", screen);

            // Settings > Pair POS: the stored device token is reused, so the form submits at once.
            device.Run("camera");
            device.Run("tap home_settings_button");
            Assert.Equal("", device.Run("tap titleLable 1"));
            Assert.Equal("", device.Run("code QR_CODE " + office.Qr[104]));
            // Polls, because the second shop appears only after the pairing call answers.
            screen = Until(device, "Syrarex Store Milano");
            Assert.Contains("screen: HomeActivity", screen);
            Assert.Contains("\"#100103 - Dorvera Boutique Paris\"", screen);
            Assert.Contains("\"#100104 - Syrarex Store Milano\"", screen);
            // The back-reference \1 makes both log lines name the same device id. So the second
            // pairing reused the device rather than registering a new one.
            Assert.Matches(@"paired device (\d+) \(.*Anna Muster\) with shop 103[\s\S]*paired device \1 \(.*Anna Muster\) with shop 104", office.Output);
        }

        [Fact]
        public void AnUnreadableCodeIsPassedOverAndTheShopsCodeOpensTheForm()
        {
            using var device = SellOutApp.Device.Device.Start(new SellOutApp.Device.DeviceOptions { ConfigFile = office.Config() });
            // Runs the first three script commands, then a code the app can't use, then the shop's
            // code. Each must print nothing, and the shop's code after the bad one must still open
            // the form.
            foreach (var command in office.PairingScript(103).Take(3).Append("code QR_CODE not a pairing code").Append("code QR_CODE " + office.Qr[103]))
                Assert.Equal("", device.Run(command));

            Assert.Contains("screen: LoginFormActivity", Until(device, "screen: LoginFormActivity"));
        }

        [Fact]
        public void ClosedShopIsAnsweredDoesNotExistAndAFreshPhoneGoesBackToLogin()
        {
            using var device = SellOutApp.Device.Device.Start(new SellOutApp.Device.DeviceOptions { ConfigFile = office.Config() });
            foreach (var command in office.PairingScript(199))
                Assert.Equal("", device.Run(command));

            Assert.Contains($"message \"{Text("Login.ErrorWrongShop")}\"", Until(device, "message"));
            device.Run("dialog ok");
            Assert.Contains("screen: LoginActivity", Until(device, "screen: LoginActivity"));
        }

        [Fact]
        public void ShopOfABrandTheBuildIsNotAuthorisedForIsRefused()
        {
            // Builds a brand-003 configuration whose authorized list holds only 003 and runs it as
            // a child process on a fresh data directory. The shop-104 script is followed by a
            // wait, a screen dump, the dismissal and another dump.
            var config = office.Config("003", c => c["brand_codes_authorized"] = new JArray("003"));
            var output = office.RunDevice(config, Path.Combine(Path.GetTempPath(), "sellout-pairing-" + Guid.NewGuid().ToString("N")),
                office.PairingScript(104).Append("wait 3000").Append("screen").Append("dialog ok").Append("screen"));

            Assert.Contains($"message \"{Text("Login.ErrorWrongBrand")}\"", output);
            // Only the output after the last dismissal counts, so the Login screen shown before
            // pairing can't satisfy the check.
            Assert.Contains("screen: LoginActivity", output[output.LastIndexOf("> dialog ok")..]);
        }
    }
}
