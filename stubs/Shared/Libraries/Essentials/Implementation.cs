// Stand-in for Xamarin.Essentials.Implementation: the interface implementations, each handing over to
// the static Essentials feature.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class ConnectivityImplementation : IConnectivity
    {
        public NetworkAccess NetworkAccess => Connectivity.NetworkAccess;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add => Connectivity.ConnectivityChanged += value;
            remove => Connectivity.ConnectivityChanged -= value;
        }
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        public string Name => DeviceInfo.Name;
        public DevicePlatform Platform => DeviceInfo.Platform;
    }

    public class GeolocationImplementation : IGeolocation
    {
        public Task<Location> GetLastKnownLocationAsync() => Geolocation.GetLastKnownLocationAsync();
    }

    public class EmailImplementation : IEmail
    {
        public Task ComposeAsync(EmailMessage message) => Email.ComposeAsync(message);
    }

    public class PermissionsImplementation : IPermissions
    {
        public Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new() =>
            Permissions.CheckStatusAsync<TPermission>();

        public Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new() =>
            Permissions.RequestAsync<TPermission>();
    }

    /// <summary>The app's folders: AppDataDirectory is the app data folder itself (as on Android), CacheDirectory its "cache" folder.</summary>
    public class FileSystemImplementation : IFileSystem
    {
        public string AppDataDirectory
        {
            get
            {
                var folder = DeviceHooks.AppDataFolder;
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public string CacheDirectory
        {
            get
            {
                var folder = Path.Combine(DeviceHooks.AppDataFolder, "cache");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }
}
