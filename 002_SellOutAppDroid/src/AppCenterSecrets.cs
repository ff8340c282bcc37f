using System.Collections.Generic;
using SellOutApp.Core.Services;
using Xamarin.Essentials;
using Environment = SellOutApp.Core.Helpers.Environment;

namespace SellOutApp.Droid
{
    /// <summary>
    /// AppCenter app secrets by platform, environment and brand, as Setup.RegisterAppCenter reads
    /// them. No keys exist for this build, so the table is empty and AppCenter is not started.
    /// </summary>
    public static class AppCenterSecrets
    {
        public static readonly Dictionary<DevicePlatform, Dictionary<Environment, Dictionary<Brand, string>>> Secrets =
            new Dictionary<DevicePlatform, Dictionary<Environment, Dictionary<Brand, string>>>();
    }
}
