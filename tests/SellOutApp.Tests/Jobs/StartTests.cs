// Job "start" (issue 4): the app on the device, in-process. Needs in tests/SellOutApp.Tests.csproj:
//   <ProjectReference Include="../../stubs/Device/Device.csproj" />
// One device at a time per process: every device test goes in the collection "Device".
using SellOutApp.Device;
using Xunit;

namespace SellOutApp.Tests.Jobs
{
    [CollectionDefinition("Device", DisableParallelization = true)]
    public class DeviceCollection { }

    [Collection("Device")]
    public class DeviceStartTests
    {
        [Fact]
        public void FreshStartShowsSplashThenLoginWithItsLabel()
        {
            using var device = SellOutApp.Device.Device.Start(new DeviceOptions());

            var screen = device.Screen();

            Assert.Contains("(shown before) screen: SplashActivity", screen);
            Assert.Contains("splash_logo ImageView image logo_white_003", screen);
            Assert.Contains("LinearLayoutBody FrameLayout background #FFFFFFFF", screen);
            Assert.Contains("screen: LoginActivity", screen);
            Assert.Matches("login_label TextView \"[^\"]+\"", screen);
        }

        [Fact]
        public void LoginButtonOpensThePairingScannerWithItsOverlay()
        {
            using var device = SellOutApp.Device.Device.Start(new DeviceOptions());
            // Login asks for the camera, then the location.
            Assert.Equal("", device.Run("dialog ok"));
            Assert.Equal("", device.Run("dialog ok"));

            Assert.Equal("", device.Run("tap login_button"));
            var screen = device.Screen();

            Assert.Contains("screen: scanner (over ScanLoginActivity), looking for QR_CODE", screen);
            Assert.Contains("cancelButton TextView", screen);
            Assert.Contains("description TextView", screen);
        }
    }
}
