using Android.App;
using Android.Provider;
using SellOutApp.Core.Services;

namespace SellOutApp.Droid.Services
{
    /// <summary>
    /// The phone's identifier: Android's id for this device (Settings.Secure.AndroidId).
    /// </summary>
    public class DeviceIdService : IDeviceIdService
    {
        public string DeviceId => Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
    }
}
