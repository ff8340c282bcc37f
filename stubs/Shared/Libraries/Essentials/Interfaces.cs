// Stand-in for Xamarin.Essentials.Interfaces: injectable interfaces over the Essentials features the app resolves.
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Xamarin.Essentials.Interfaces
{
    public interface IConnectivity
    {
        NetworkAccess NetworkAccess { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    /// <summary>
    /// Declares only Name and Platform; the library's interface also gives model, manufacturer,
    /// version, idiom and device type.
    /// </summary>
    public interface IDeviceInfo
    {
        string Name { get; }
        DevicePlatform Platform { get; }
    }

    public interface IGeolocation
    {
        Task<Location> GetLastKnownLocationAsync();
    }

    public interface IEmail
    {
        Task ComposeAsync(EmailMessage message);
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
        Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new();
    }

    public interface IFileSystem
    {
        string CacheDirectory { get; }
        string AppDataDirectory { get; }
    }
}
