// Stand-in for Android.OS of Mono.Android: Bundle, Build, the main Looper and Handler (on the
// device's UI SynchronizationContext), Environment's storage folders, StrictMode, IBinder.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>A key/value bag (saved state, intent extras).</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }
        public ICollection<string> KeySet() => values.Keys;
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public object Get(string key) => values.TryGetValue(key, out var v) ? v : null;
        public void Remove(string key) => values.Remove(key);
        public int Size() => values.Count;
        public bool IsEmpty => values.Count == 0;
        public void PutString(string key, string value) => values[key] = value;
        public void PutInt(string key, int value) => values[key] = value;
        public void PutLong(string key, long value) => values[key] = value;
        public void PutBoolean(string key, bool value) => values[key] = value;
        public void PutDouble(string key, double value) => values[key] = value;
        public void PutByteArray(string key, byte[] value) => values[key] = value;
        public void PutBundle(string key, Bundle value) => values[key] = value;
        public void PutAll(Bundle other) { foreach (var kv in other.values) values[kv.Key] = kv.Value; }
        public string GetString(string key) => Get(key) as string;
        public string GetString(string key, string defaultValue) => Get(key) as string ?? defaultValue;
        public int GetInt(string key, int defaultValue = 0) => Get(key) is int i ? i : defaultValue;
        public long GetLong(string key, long defaultValue = 0) => Get(key) is long l ? l : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool b ? b : defaultValue;
        public double GetDouble(string key, double defaultValue = 0) => Get(key) is double d ? d : defaultValue;
        public byte[] GetByteArray(string key) => Get(key) as byte[];
        public Bundle GetBundle(string key) => Get(key) as Bundle;
    }

    public enum BuildVersionCodes
    {
        Base = 1, IceCreamSandwich = 14, JellyBean = 16, Kitkat = 19, Lollipop = 21, M = 23, N = 24,
        O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33
    }

    public static class Build
    {
        /// <summary>
        /// Model, Manufacturer, Brand, Device and Product are fixed strings that anything can set
        /// here, unlike Android, where they are read-only values reported by the device.
        /// </summary>
        public static string Model { get; set; } = "Device";
        public static string Manufacturer { get; set; } = "Stand-in";
        public static string Brand { get; set; } = "stand-in";
        public static string Device { get; set; } = "device";
        public static string Product { get; set; } = "device";

        public static class VERSION
        {
            /// <summary>
            /// SdkInt defaults to P and Release to "9", and both can be set, unlike Android, where
            /// they come from the running system and are read-only.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.P;
            public static string Release { get; set; } = "9";
        }
    }

    /// <summary>
    /// The main (UI) thread's message loop: the device's SynchronizationContext. Android's posted
    /// work (RunOnUiThread from other threads, Handler.Post, view layout) goes through it.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        static Looper main;
        readonly SynchronizationContext context;
        readonly int threadId;

        Looper(SynchronizationContext context, int threadId) { this.context = context; this.threadId = threadId; }

        /// <summary>Called once by the device, on its UI thread, with the UI loop's context.</summary>
        public static void PrepareMainLooper(SynchronizationContext context)
            => main = new Looper(context, Environment.CurrentManagedThreadId);

        public static Looper MainLooper => main;
        public static Looper MyLooper() => IsMainThread ? main : null;

        public static bool IsMainThread => main == null || main.threadId == Environment.CurrentManagedThreadId;

        /// <summary>
        /// Always null in this stub, unlike Android, which gives the looper's own thread.
        /// </summary>
        public Thread Thread => null;

        /// <summary>Queues the action on the UI loop (inline when no loop was prepared).</summary>
        public static void Post(Action action)
        {
            if (main?.context == null) { action(); return; }
            main.context.Post(_ => action(), null);
        }

        /// <summary>Runs now on the UI thread, else queues it there.</summary>
        public static void RunOnMain(Action action)
        {
            if (IsMainThread) action(); else Post(action);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Android, which gives the calling thread its own looper
        /// and throws if it already has one.
        /// </summary>
        public static void Prepare() { }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        /// <summary>
        /// The looper argument is ignored in this stub, so every Handler posts to the main loop,
        /// unlike Android, which posts to the given looper's thread.
        /// </summary>
        public Handler(Looper looper) { }
        public bool Post(Action action) { Looper.Post(action); return true; }
        public bool Post(Java.Lang.IRunnable runnable) { Looper.Post(runnable.Run); return true; }
        public bool PostDelayed(Action action, long delayMillis)
        {
            System.Threading.Tasks.Task.Delay((int)delayMillis).ContinueWith(_ => Looper.Post(action));
            return true;
        }
        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis) => PostDelayed(runnable.Run, delayMillis);
    }

    public interface IBinder { }

    internal sealed class Binder : IBinder { }

    /// <summary>External storage folders, under the device's storage root.</summary>
    public static class Environment
    {
        /// <summary>Set by the device; the folder that plays the phone's shared storage.</summary>
        public static string StorageRoot { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sdcard");

        internal static int CurrentManagedThreadId => System.Environment.CurrentManagedThreadId;

        public const string DirectoryPictures = "Pictures";
        public const string DirectoryDownloads = "Download";
        public const string DirectoryDocuments = "Documents";
        public const string DirectoryDcim = "DCIM";

        public static Java.IO.File ExternalStorageDirectory
        {
            get { System.IO.Directory.CreateDirectory(StorageRoot); return new Java.IO.File(StorageRoot); }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = System.IO.Path.Combine(StorageRoot, type);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>
        /// Always "mounted" here, unlike Android, which reports the storage's actual state.
        /// </summary>
        public static string ExternalStorageState => "mounted";
    }

    /// <summary>Policies only matter to Android's checks; they are kept, nothing else.</summary>
    public static class StrictMode
    {
        public static VmPolicy CurrentVmPolicy { get; private set; }
        public static void SetVmPolicy(VmPolicy policy) => CurrentVmPolicy = policy;

        public sealed class VmPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}
