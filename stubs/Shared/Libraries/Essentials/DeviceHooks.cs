// Stand-in for Xamarin.Essentials' device side: the seam through which the device stand-in
// (stubs/Android, stubs/Device) plays the phone for the Essentials stand-ins. Nothing here answers for the person.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class DeviceHooks
    {
        static NetworkAccess networkAccess = NetworkAccess.Internet;

        /// <summary>The app's data folder: Environment.GetFolderPath(LocalApplicationData) ($XDG_DATA_HOME on Linux), read at each use.</summary>
        public static string AppDataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);

        /// <summary>The device's network state.</summary>
        public static NetworkAccess NetworkAccess => networkAccess;

        /// <summary>The device's network switch: stores the state and raises Connectivity.ConnectivityChanged when it changes. Call on the app's UI thread.</summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (access == networkAccess) return;
            networkAccess = access;
            Connectivity.RaiseConnectivityChanged(new ConnectivityChangedEventArgs(access));
        }

        /// <summary>Asks the person for a permission (its name, e.g. "Camera", "LocationWhenInUse"); null means no one to ask: Denied.</summary>
        public static Func<string, Task<PermissionStatus>> RequestPermission { get; set; }

        /// <summary>The device's name (Settings' device name).</summary>
        public static string DeviceName { get; set; } = Environment.MachineName;

        /// <summary>The device's last known location; null when it has none.</summary>
        public static Location LastKnownLocation { get; set; }

        /// <summary>Raised when the app vibrates the phone.</summary>
        public static event Action<TimeSpan> Vibrated;

        /// <summary>Raised when the app opens a page in the browser.</summary>
        public static event Action<Uri> BrowserOpened;

        /// <summary>Raised when a mail was composed; the second argument is its folder in the outbox.</summary>
        public static event Action<EmailMessage, string> MailComposed;

        /// <summary>Where composed mails go: &lt;app data&gt;/outbox.</summary>
        public static string OutboxFolder => Path.Combine(AppDataFolder, "outbox");

        static string PermissionsFile => Path.Combine(AppDataFolder, "shared_prefs", "permissions.json");

        /// <summary>The remembered answer for a permission, or Unknown.</summary>
        public static PermissionStatus GetRememberedPermission(string permission)
        {
            var answers = JsonStore.Read(PermissionsFile);
            return answers.TryGetValue(permission, out var value) && Enum.TryParse(value, out PermissionStatus status) ? status : PermissionStatus.Unknown;
        }

        /// <summary>Remembers an answer for a permission (the device's settings screen can also call this).</summary>
        public static void SetPermission(string permission, PermissionStatus status)
        {
            var answers = JsonStore.Read(PermissionsFile);
            answers[permission] = status.ToString();
            JsonStore.Write(PermissionsFile, answers);
        }

        internal static void OnVibrated(TimeSpan duration) => Vibrated?.Invoke(duration);
        internal static void OnBrowserOpened(Uri uri) => BrowserOpened?.Invoke(uri);
        internal static void OnMailComposed(EmailMessage message, string folder) => MailComposed?.Invoke(message, folder);
    }

    /// <summary>A flat string dictionary kept in a JSON file.</summary>
    static class JsonStore
    {
        static readonly object gate = new object();

        public static Dictionary<string, string> Read(string file)
        {
            lock (gate)
            {
                if (!File.Exists(file)) return new Dictionary<string, string>();
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) ?? new Dictionary<string, string>();
            }
        }

        public static void Write(string file, Dictionary<string, string> values)
        {
            lock (gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                var temp = file + ".tmp";
                File.WriteAllText(temp, JsonConvert.SerializeObject(values, Formatting.Indented));
                File.Move(temp, file, true);
            }
        }
    }
}
