// Stand-in for Android.Content and Android.Content.PM of Mono.Android: Context (resources,
// assets, system services, starting activities through the device's ActivityHost), Intent and its
// flags, dialog click arguments, and the manifest enums.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string WindowService = "window";
        public const string LayoutInflaterService = "layout_inflater";
        public const string VibratorService = "vibrator";
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";
        public const string ClipboardService = "clipboard";

        static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();
        static readonly ContentResolver contentResolver = new ContentResolver();

        public Context() { }
        public Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>Lets other stand-ins (or the device) offer a system service by name.</summary>
        public static void RegisterSystemService(string name, Java.Lang.Object service) => systemServices[name] = service;

        public virtual Resources Resources => Resources.System;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual string PackageName => ResourceRegistry.PackageName;
        public virtual Context ApplicationContext => Application.Context;
        public virtual ContentResolver ContentResolver => contentResolver;
        /// <summary>
        /// FilesDir here is the host's local application data folder itself, and CacheDir is its
        /// "cache" subfolder, both created on demand. On Android, each app gets its own private
        /// "files" and "cache" directories.
        /// </summary>
        public virtual Java.IO.File FilesDir => Dir(null);
        public virtual Java.IO.File CacheDir => Dir("cache");
        public virtual Java.IO.File GetExternalFilesDir(string type)
            => new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Android.OS.Environment.StorageRoot, "Android", "data", PackageName ?? "app", "files", type ?? "")).FullName);

        static Java.IO.File Dir(string sub)
        {
            var path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            if (sub != null) path = System.IO.Path.Combine(path, sub);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);
        public Color GetColor(int id) => Resources.GetColor(id);
        public string GetString(int id) => Resources.GetString(id);
        public string GetString(int id, params object[] args) => string.Format(Resources.GetString(id), args);

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (systemServices.TryGetValue(name, out var service)) return service;
            switch (name)
            {
                case InputMethodService: return Android.Views.InputMethods.InputMethodManager.Instance;
                case LayoutInflaterService: return Android.Views.LayoutInflater.From(this);
                // Any name that was not registered, other than the input method and layout
                // inflater, gives null in this stub. This includes the window, vibrator,
                // connectivity, location and clipboard names declared above, for which Android
                // returns the system's service objects.
                default: return null;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            var host = ActivityHost.Current ?? throw new InvalidOperationException("No ActivityHost: the device has not installed the app.");
            host.StartActivity(this, intent);
        }

        public virtual void StartActivity(Type activityType) => StartActivity(new Intent(this, activityType));
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    /// <summary>
    /// This is an empty class in this stub, with none of Android's query, insert, update or delete
    /// members.
    /// </summary>
    public class ContentResolver : Java.Lang.Object { }

    [Flags]
    public enum ActivityFlags
    {
        None = 0,
        NoAnimation = 0x10000,
        ClearTask = 0x8000,
        ReorderToFront = 0x20000,
        ClearWhenTaskReset = 0x80000,
        ResetTaskIfNeeded = 0x200000,
        BroughtToFront = 0x400000,
        ExcludeFromRecents = 0x800000,
        ClearTop = 0x4000000,
        MultipleTask = 0x8000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000,
    }

    /// <summary>A request to start an activity (ActivityType) or a system action.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        readonly List<string> categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        /// <summary>
        /// The packageContext is ignored in this stub; only the activity type is kept. On Android,
        /// the context supplies the package for the intent's component.
        /// </summary>
        public Intent(Context packageContext, Type type) { ActivityType = type; }
        public Intent(Intent other)
        {
            Action = other.Action; ActivityType = other.ActivityType; Flags = other.Flags;
            categories.AddRange(other.categories);
            if (other.Extras != null) Extras = new Bundle(other.Extras);
        }

        /// <summary>The activity class this intent starts; null for a system action (home, browser...).</summary>
        public Type ActivityType { get; set; }
        public string Action { get; set; }
        public ActivityFlags Flags { get; set; }
        public ICollection<string> Categories => categories;
        public Bundle Extras { get; private set; }

        public Intent SetClass(Context context, Type type) { ActivityType = type; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent AddCategory(string category) { categories.Add(category); return this; }
        public bool HasCategory(string category) => categories.Contains(category);
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        Bundle E => Extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { E.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { E.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { E.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { E.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, double value) { E.PutDouble(name, value); return this; }
        public Intent PutExtra(string name, byte[] value) { E.PutByteArray(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { E.PutBundle(name, value); return this; }
        public Intent PutExtras(Bundle extras) { E.PutAll(extras); return this; }
        public bool HasExtra(string name) => Extras?.ContainsKey(name) ?? false;
        public string GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras?.GetInt(name, defaultValue) ?? defaultValue;
        public long GetLongExtra(string name, long defaultValue) => Extras?.GetLong(name, defaultValue) ?? defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras?.GetBoolean(name, defaultValue) ?? defaultValue;
        public byte[] GetByteArrayExtra(string name) => Extras?.GetByteArray(name);
        public Bundle GetBundleExtra(string name) => Extras?.GetBundle(name);

        public override string ToString()
            => $"Intent {{ act={Action} cat=[{string.Join(",", categories)}] cmp={ActivityType?.Name} flg={Flags} }}";
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        SensorLandscape = 6, SensorPortrait = 7, ReverseLandscape = 8, ReversePortrait = 9, FullSensor = 10,
        Locked = 14
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64,
        Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048,
        Density = 4096, LayoutDirection = 8192, FontScale = 1073741824
    }

    public enum Permission { Denied = -1, Granted = 0 }
}
