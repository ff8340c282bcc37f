// Stand-in for Android.App of Mono.Android: Application, a thin Activity whose lifecycle and
// navigation the device drives (ActivityHost), the manifest attributes, Dialog/AlertDialog/
// ProgressDialog shown on the device's screen (DialogHost), and Fragment.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>The device: starts and finishes activities, knows the one on top.</summary>
    public interface IActivityHost
    {
        void StartActivity(Context from, Intent intent);
        void Finish(Activity activity);
        Activity CurrentActivity { get; }
    }

    public static class ActivityHost
    {
        /// <summary>Set by the device when it installs the app.</summary>
        public static IActivityHost Current { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
        public string Theme { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public bool ClearTaskOnLaunch { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public string TaskAffinity { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
        public bool AllowBackup { get; set; }
        public bool LargeHeap { get; set; }
        public bool UsesCleartextTraffic { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
    }

    public class Application : ContextWrapper
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>The application context (the last Application constructed).</summary>
        public static Context Context { get; private set; }

        public Application() { Context = this; }
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { Context = this; }

        public override Context ApplicationContext => this;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Add(callback); }
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (callbacks) callbacks.Remove(callback); }

        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            if (!(Context is Application app)) return;
            IActivityLifecycleCallbacks[] list;
            lock (app.callbacks) list = app.callbacks.ToArray();
            foreach (var c in list) call(c);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    /// <summary>
    /// A screen. Thin: the device creates it, sets Intent, and calls the Perform* methods in
    /// Android's order; StartActivity and Finish go to the ActivityHost.
    /// </summary>
    public class Activity : ContextWrapper
    {
        LayoutInflater inflater;
        FrameLayout contentFrame;

        public Activity() { Window = new Window(this); }
        public Activity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { Window = new Window(this); }

        public Intent Intent { get; set; }
        public Application Application => Application.Context as Application;
        public override Context ApplicationContext => Application.Context;
        public Window Window { get; }
        public virtual LayoutInflater LayoutInflater => inflater ??= LayoutInflater.From(this);
        public string Title { get; set; }
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        /// <summary>The content frame holding what SetContentView set (null before).</summary>
        public ViewGroup ContentView => contentFrame;
        public View CurrentFocus => CurrentFocusView;
        internal View CurrentFocusView { get; set; }

        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        /// <summary>Between PerformResume and PerformPause.</summary>
        public bool IsResumed { get; private set; }
        /// <summary>The last OverridePendingTransition (enter, exit anim ids).</summary>
        public (int Enter, int Exit)? PendingTransition { get; private set; }

        public virtual void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));

        public virtual void SetContentView(View view)
        {
            if (contentFrame == null)
            {
                contentFrame = new FrameLayout(this) { Id = 0x01020002 };
                contentFrame.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }
            contentFrame.RemoveAllViews();
            contentFrame.AddView(view);
        }

        public View FindViewById(int id) => contentFrame?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void RunOnUiThread(Action action) => Looper.RunOnMain(action);
        public void RunOnUiThread(Java.Lang.IRunnable action) => Looper.RunOnMain(action.Run);

        /// <summary>
        /// This stub ignores requestCode and only starts the activity, so OnActivityResult is never
        /// called with a result for it; on Android the started activity's result comes back to
        /// OnActivityResult with the same request code.
        /// </summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            ActivityHost.Current?.Finish(this);
        }

        public void OverridePendingTransition(int enterAnim, int exitAnim) => PendingTransition = (enterAnim, exitAnim);

        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        // The device drives the lifecycle through these, in Android's order.
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }
        public void PerformStart() { OnStart(); Application.Dispatch(c => c.OnActivityStarted(this)); }
        public void PerformRestart() { OnRestart(); OnStart(); Application.Dispatch(c => c.OnActivityStarted(this)); }
        public void PerformResume()
        {
            IsResumed = true;
            OnResume();
            Application.Dispatch(c => c.OnActivityResumed(this));
            OnPostResume();
        }
        public void PerformPause() { IsResumed = false; OnPause(); Application.Dispatch(c => c.OnActivityPaused(this)); }
        public void PerformStop() { OnStop(); Application.Dispatch(c => c.OnActivityStopped(this)); }
        public void PerformDestroy()
        {
            IsDestroyed = true;
            OnDestroy();
            // Leaving the screen destroys the preview surfaces.
            if (contentFrame != null)
                foreach (var tv in contentFrame.Descendants().OfType<TextureView>()) tv.DestroySurface();
            Application.Dispatch(c => c.OnActivityDestroyed(this));
        }
        public void PerformNewIntent(Intent intent) { Intent = intent; OnNewIntent(intent); }
        public void PerformBackPressed() => OnBackPressed();
        public void PerformRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
            => OnRequestPermissionsResult(requestCode, permissions, grantResults);
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    /// <summary>The dialogs shown on the device's screen (top = last).</summary>
    public static class DialogHost
    {
        static readonly List<Dialog> open = new List<Dialog>();

        public static IReadOnlyList<Dialog> OpenDialogs { get { lock (open) return open.ToArray(); } }
        public static Dialog Top { get { lock (open) return open.LastOrDefault(); } }

        public static event Action<Dialog> Opened;
        public static event Action<Dialog> Closed;

        internal static void Add(Dialog d) { lock (open) open.Add(d); Opened?.Invoke(d); }
        internal static void Remove(Dialog d) { bool removed; lock (open) removed = open.Remove(d); if (removed) Closed?.Invoke(d); }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context) { Context = context; }
        /// <summary>
        /// The theme resource id is ignored in this stub, unlike Android, where it styles the
        /// dialog.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context) { }

        public Context Context { get; }
        public string Title { get; protected set; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public bool CanceledOnTouchOutside { get; private set; } = true;
        /// <summary>The view given by SetContentView (custom dialogs), if any.</summary>
        public View ContentView { get; private set; }

        public event EventHandler ShowEvent;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public void SetTitle(string title) => Title = title;
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;
        public void SetContentView(View view) => ContentView = view;
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            DialogHost.Add(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            DialogHost.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hide dismisses the dialog here: it leaves DialogHost, IsShowing becomes false and
        /// DismissEvent fires. On Android, Hide only makes the window invisible; the dialog is not
        /// dismissed, its dismiss listener does not run, and Show brings it back.
        /// </summary>
        public void Hide() => Dismiss();

        /// <summary>Back or a touch outside: cancels (when cancelable) then dismisses.</summary>
        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        readonly Dictionary<DialogButtonType, EventHandler<DialogClickEventArgs>> handlers = new Dictionary<DialogButtonType, EventHandler<DialogClickEventArgs>>();
        readonly Dictionary<DialogButtonType, Button> buttons = new Dictionary<DialogButtonType, Button>();
        EventHandler<DialogClickEventArgs> itemHandler;

        protected AlertDialog(Context context) : base(context) { }

        public string Message { get; private set; }
        public IReadOnlyList<string> Items { get; private set; } = new string[0];
        /// <summary>The view given by the builder's SetView (e.g. a prompt's EditText), if any.</summary>
        public View CustomView { get; private set; }
        /// <summary>The buttons that exist, with their texts.</summary>
        public IDictionary<DialogButtonType, string> ButtonTexts => buttons.ToDictionary(b => b.Key, b => b.Value.Text);

        public void SetMessage(string message) => Message = message;
        public void SetView(View view) => CustomView = view;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var which = (DialogButtonType)whichButton;
            buttons[which] = new Button(Context) { Text = text };
            handlers[which] = handler;
        }

        public Button GetButton(int whichButton) => buttons.TryGetValue((DialogButtonType)whichButton, out var b) ? b : null;

        /// <summary>The person presses a button: its handler runs, then the dialog closes. False if there is no such enabled button.</summary>
        public bool ClickButton(DialogButtonType which)
        {
            if (!IsShowing || !buttons.TryGetValue(which, out var button) || !button.Enabled) return false;
            handlers[which]?.Invoke(this, new DialogClickEventArgs((int)which));
            Dismiss();
            return true;
        }

        /// <summary>The person picks item N of the list: its handler runs, then the dialog closes.</summary>
        public bool ClickItem(int index)
        {
            if (!IsShowing || index < 0 || index >= Items.Count) return false;
            itemHandler?.Invoke(this, new DialogClickEventArgs(index));
            Dismiss();
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message;
            bool cancelable = true;
            View view;
            string[] items;
            EventHandler<DialogClickEventArgs> itemHandler;
            readonly List<(DialogButtonType Which, string Text, EventHandler<DialogClickEventArgs> Handler)> buttons = new List<(DialogButtonType, string, EventHandler<DialogClickEventArgs>)>();
            EventHandler cancelHandler, dismissHandler;

            public Builder(Context context) { this.context = context; }
            /// <summary>
            /// The theme resource id is ignored in this stub, unlike Android, where it styles the
            /// built dialog.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context) { }

            public Context Context => context;
            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetView(View view) { this.view = view; return this; }
            /// <summary>
            /// The icon id is discarded in this stub and nothing shows it, unlike Android, which
            /// shows the icon in the dialog's title area.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { this.items = items; itemHandler = handler; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(DialogButtonType.Positive, text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(DialogButtonType.Negative, text, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(DialogButtonType.Neutral, text, handler);
            public Builder SetOnCancelListener(EventHandler handler) { cancelHandler = handler; return this; }
            public Builder SetOnDismissListener(EventHandler handler) { dismissHandler = handler; return this; }

            Builder AddButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                buttons.RemoveAll(b => b.Which == which);
                buttons.Add((which, text, handler));
                return this;
            }

            public AlertDialog Create()
            {
                var d = new AlertDialog(context);
                d.SetTitle(title);
                d.SetMessage(message);
                d.SetCancelable(cancelable);
                d.SetView(view);
                if (items != null) { d.Items = items.ToArray(); d.itemHandler = itemHandler; }
                foreach (var b in buttons) d.SetButton((int)b.Which, b.Text, b.Handler);
                if (cancelHandler != null) d.CancelEvent += cancelHandler;
                if (dismissHandler != null) d.DismissEvent += dismissHandler;
                return d;
            }

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public const int StyleSpinner = 0;
        public const int StyleHorizontal = 1;

        public ProgressDialog(Context context) : base(context) { }
        /// <summary>
        /// The theme is ignored in this stub, unlike Android, where it styles the dialog.
        /// </summary>
        public ProgressDialog(Context context, int theme) : base(context) { }

        public bool Indeterminate { get; set; } = true;
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        /// <summary>
        /// This is an empty body in this stub, so the style never changes anything. On Android,
        /// StyleHorizontal turns the spinner into a horizontal progress bar.
        /// </summary>
        public void SetProgressStyle(int style) { }
        public void SetIndeterminate(bool indeterminate) => Indeterminate = indeterminate;

        public static ProgressDialog Show(Context context, string title, string message)
        {
            var d = new ProgressDialog(context);
            d.SetTitle(title);
            d.SetMessage(message);
            d.Show();
            return d;
        }
    }

    /// <summary>A fragment; whoever hosts it calls Attach and the lifecycle methods.</summary>
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        public Fragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Activity Activity { get; private set; }
        public Context Context => Activity;
        public View View { get; private set; }
        public Bundle Arguments { get; set; }
        public bool IsAdded => Activity != null;
        public bool IsVisible => IsAdded && View != null && View.IsShown;
        public bool RetainInstance { get; set; }

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }

        /// <summary>Attaches to an activity and creates the view (into container, if given).</summary>
        public View Attach(Activity activity, ViewGroup container, Bundle savedInstanceState)
        {
            Activity = activity;
            OnAttach(activity);
            OnCreate(savedInstanceState);
            View = OnCreateView(activity.LayoutInflater, container, savedInstanceState);
            if (View != null)
            {
                container?.AddView(View);
                OnViewCreated(View, savedInstanceState);
            }
            OnActivityCreated(savedInstanceState);
            return View;
        }
    }
}
