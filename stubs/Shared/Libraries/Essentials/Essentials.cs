// Stand-in for Xamarin.Essentials: the static features the app calls (Preferences, Connectivity,
// DeviceInfo, Permissions, Vibration, Browser, Email, Geolocation) and their types. The device's
// part goes through DeviceHooks. No static FileSystem class (see Implementation.FileSystemImplementation).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException() { }
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    /// <summary>Values kept on the device: a JSON file in the app's data folder (shared_prefs/preferences.json).</summary>
    public static class Preferences
    {
        static string File => Path.Combine(DeviceHooks.AppDataFolder, "shared_prefs", "preferences.json");

        public static bool ContainsKey(string key) => JsonStore.Read(File).ContainsKey(key);

        public static string Get(string key, string defaultValue) =>
            JsonStore.Read(File).TryGetValue(key, out var value) ? value : defaultValue;

        /// <summary>Stores the value; null removes the key.</summary>
        public static void Set(string key, string value)
        {
            var values = JsonStore.Read(File);
            if (value == null) values.Remove(key);
            else values[key] = value;
            JsonStore.Write(File, values);
        }

        public static void Remove(string key) => Set(key, null);

        public static void Clear() => JsonStore.Write(File, new Dictionary<string, string>());
    }

    public enum NetworkAccess { Unknown = 0, None = 1, Local = 2, ConstrainedInternet = 3, Internet = 4 }

    /// <summary>
    /// Carries only the network access; the Xamarin.Essentials event args also hold the connection
    /// profiles.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) { NetworkAccess = access; }
        public NetworkAccess NetworkAccess { get; }
        public override string ToString() => $"{nameof(NetworkAccess)}: {NetworkAccess}";
    }

    /// <summary>
    /// This stub has no ConnectionProfiles, unlike the Xamarin.Essentials Connectivity.
    /// </summary>
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceHooks.NetworkAccess;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void RaiseConnectivityChanged(ConnectivityChangedEventArgs args) => ConnectivityChanged?.Invoke(null, args);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }

        public static DevicePlatform Create(string name) => new DevicePlatform(name);
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name, StringComparison.Ordinal);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static string Name => DeviceHooks.DeviceName;
        /// <summary>
        /// Always Android in this stub, whatever machine it runs on, whereas Xamarin.Essentials
        /// reports the platform the app actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public enum PermissionStatus { Unknown = 0, Denied = 1, Disabled = 2, Granted = 3, Restricted = 4 }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        /// <summary>A permission, named by its class: the device remembers the person's answer under that name.</summary>
        public abstract class BasePermission
        {
            public virtual string Name => GetType().Name;

            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(DeviceHooks.GetRememberedPermission(Name));

            /// <summary>
            /// Granted once stays granted; otherwise the device asks the person (as Android asks again after a
            /// denial) and remembers the answer. With no one to ask, the remembered answer or Denied.
            /// </summary>
            public virtual async Task<PermissionStatus> RequestAsync()
            {
                var status = DeviceHooks.GetRememberedPermission(Name);
                if (status == PermissionStatus.Granted)
                    return status;
                var ask = DeviceHooks.RequestPermission;
                if (ask == null)
                    return status == PermissionStatus.Unknown ? PermissionStatus.Denied : status;
                status = await ask(Name);
                DeviceHooks.SetPermission(Name, status);
                return status;
            }
        }

        public class Camera : BasePermission { }
        public class LocationWhenInUse : BasePermission { }
        public class LocationAlways : BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }
    }

    public static class Vibration
    {
        public static void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));

        public static void Vibrate(TimeSpan duration) => DeviceHooks.OnVibrated(duration);
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            DeviceHooks.OnBrowserOpened(uri);
            return Task.CompletedTask;
        }
    }

    public class EmailAttachment
    {
        public EmailAttachment(string fullPath) : this(fullPath, null) { }

        public EmailAttachment(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }
        public string ContentType { get; set; }
        public string FileName => Path.GetFileName(FullPath);
    }

    public enum EmailBodyFormat { PlainText, Html }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public EmailBodyFormat BodyFormat { get; set; }
        public List<string> To { get; set; } = new List<string>();
        public List<string> Cc { get; set; } = new List<string>();
        public List<string> Bcc { get; set; } = new List<string>();
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        /// <summary>
        /// The mail goes to a new folder in the device's outbox: message.txt (headers and body) and a copy
        /// of each attachment. As on Android, the mail app opens after the caller's current UI work, so an
        /// attachment the caller still holds open is read once it is closed.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            var context = System.Threading.SynchronizationContext.Current;
            if (context != null)
                context.Post(_ => Compose(message), null);
            else
                Compose(message);
            return Task.CompletedTask;
        }

        static void Compose(EmailMessage message)
        {
            var folder = Path.Combine(DeviceHooks.OutboxFolder, DateTime.Now.ToString("yyyyMMdd-HHmmss-fff"));
            Directory.CreateDirectory(folder);
            var text = new StringBuilder();
            text.AppendLine("To: " + string.Join(", ", message.To ?? new List<string>()));
            text.AppendLine("Cc: " + string.Join(", ", message.Cc ?? new List<string>()));
            text.AppendLine("Bcc: " + string.Join(", ", message.Bcc ?? new List<string>()));
            text.AppendLine("Subject: " + message.Subject);
            foreach (var attachment in message.Attachments ?? new List<EmailAttachment>())
            {
                text.AppendLine($"Attachment: {attachment.FileName} ({attachment.ContentType})");
                File.Copy(attachment.FullPath, Path.Combine(folder, attachment.FileName), true);
            }
            text.AppendLine();
            text.AppendLine(message.Body);
            File.WriteAllText(Path.Combine(folder, "message.txt"), text.ToString());
            DeviceHooks.OnMailComposed(message, folder);
        }
    }

    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Timestamp { get; set; }
        public override string ToString() => $"Latitude: {Latitude}, Longitude: {Longitude}";
    }

    public static class Geolocation
    {
        /// <summary>The device's last known location (null when none); needs the location permission granted.</summary>
        public static Task<Location> GetLastKnownLocationAsync()
        {
            var status = DeviceHooks.GetRememberedPermission(nameof(Permissions.LocationWhenInUse));
            if (status != PermissionStatus.Granted && DeviceHooks.GetRememberedPermission(nameof(Permissions.LocationAlways)) != PermissionStatus.Granted)
                throw new PermissionException("LocationWhenInUse permission was not granted: " + status);
            return Task.FromResult(DeviceHooks.LastKnownLocation);
        }
    }
}
