// Stand-in for Android.Views of Mono.Android: View and ViewGroup as plain objects (id, visibility,
// enabled, click, focus, background, layout params, the XML attributes they were inflated from),
// Window, key and motion events, and the input-method types. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1,
        Center = 17, FillVertical = 112, FillHorizontal = 7, Fill = 119, Start = 8388611, End = 8388613
    }

    public interface IViewParent { }

    public class View : Java.Lang.Object
    {
        /// <summary>
        /// Every view shares this one token, even a view that is not attached; Android gives null
        /// as the window token of a view not attached to a window.
        /// </summary>
        static readonly IBinder windowToken = new Binder();

        ViewStates visibility = ViewStates.Visible;
        bool enabled = true;
        IOnClickListener clickListener;
        IOnTouchListener touchListener;
        IOnLongClickListener longClickListener;
        Dictionary<int, object> keyedTags;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (attrs is XmlAttributeSet x) foreach (var kv in x.ToDictionary()) XmlAttributes[kv.Key] = kv.Value;
        }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public View(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Context Context { get; internal set; }
        public virtual int Id { get; set; } = -1;
        /// <summary>The id's resource name (e.g. "scan_button"), or null.</summary>
        public string IdName => Id > 0 ? ResourceRegistry.GetName(Id) : null;
        /// <summary>Every attribute of the layout element the view came from, by local name (e.g. "MvxBind", "text").</summary>
        public IDictionary<string, string> XmlAttributes { get; } = new Dictionary<string, string>();
        /// <summary>The layout file (resource name) the view was inflated from, if any.</summary>
        public string LayoutName { get; set; }
        /// <summary>The layout element name it was inflated from, if any.</summary>
        public string ElementName { get; set; }

        public IViewParent Parent { get; internal set; }
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }

        public virtual ViewStates Visibility
        {
            get => visibility;
            set { if (visibility != value) { visibility = value; OnVisibilityChanged(this, value); } }
        }

        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility) { }

        /// <summary>Visible, and every ancestor visible.</summary>
        public bool IsShown
        {
            get
            {
                // A root with no parent counts as shown here; on Android a view that is not
                // attached to a window is never shown.
                for (View v = this; v != null; v = v.Parent as View)
                    if (v.Visibility != ViewStates.Visible) return false;
                return true;
            }
        }

        public virtual bool Enabled { get => enabled; set => enabled = value; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool Selected { get; set; }
        public bool Activated { get; set; }
        public bool Pressed { get; set; }
        public bool IsFocused { get; private set; }
        public bool HasFocus => IsFocused || (this is ViewGroup g && g.Children.Any(c => c.HasFocus));
        public string ContentDescription { get; set; }

        public object Tag { get; set; }
        public void SetTag(int key, object tag) => (keyedTags ??= new Dictionary<int, object>())[key] = tag;
        public object GetTag(int key) => keyedTags != null && keyedTags.TryGetValue(key, out var t) ? t : null;

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public float Rotation { get; set; }
        public float RotationX { get; set; }
        public float RotationY { get; set; }
        public float Alpha { get; set; } = 1f;
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float Elevation { get; set; }
        public void SetX(float x) => TranslationX = x - Left;
        public float GetX() => Left + TranslationX;
        public void SetY(float y) => TranslationY = y - Top;
        public float GetY() => Top + TranslationY;

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        /// <summary>
        /// Measured sizes just equal the laid-out size here; Android sets them in its measure pass,
        /// and they can differ from the final layout.
        /// </summary>
        public int MeasuredWidth => Width;
        public int MeasuredHeight => Height;

        /// <summary>Places the view (the device or a test may give views a size).</summary>
        public virtual void Layout(int l, int t, int r, int b) { Left = l; Top = t; Right = r; Bottom = b; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }

        public int MinimumHeight { get; set; }
        public int MinimumWidth { get; set; }
        public void SetMinimumHeight(int h) => MinimumHeight = h;
        public void SetMinimumWidth(int w) => MinimumWidth = w;

        public virtual Drawable Background { get; set; }
        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Context.Resources.GetDrawable(resid);
        /// <summary>The background colour when it is a plain colour, else null.</summary>
        public Color? BackgroundColor => (Background as ColorDrawable)?.Color ?? (Background as GradientDrawable)?.Color;

        public Resources Resources => Context?.Resources ?? Resources.System;
        public IBinder WindowToken => windowToken;
        public Handler Handler { get; } = new Handler();

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetOnClickListener(IOnClickListener l) { clickListener = l; Clickable = true; }
        public void SetOnTouchListener(IOnTouchListener l) => touchListener = l;
        public void SetOnLongClickListener(IOnLongClickListener l) { longClickListener = l; LongClickable = true; }

        public bool HasOnClickListeners => clickListener != null || Click != null;

        /// <summary>Runs the click listener and Click handlers (whatever the view's state, as Android's performClick).</summary>
        public virtual bool PerformClick()
        {
            var handled = false;
            if (clickListener != null) { clickListener.OnClick(this); handled = true; }
            if (Click != null) { Click(this, EventArgs.Empty); handled = true; }
            return handled;
        }

        public bool CallOnClick() => PerformClick();

        public virtual bool PerformLongClick()
        {
            var handled = false;
            if (longClickListener != null) handled = longClickListener.OnLongClick(this);
            if (LongClick != null) { var e = new LongClickEventArgs(true); LongClick(this, e); handled |= e.Handled; }
            return handled;
        }

        /// <summary>
        /// What a finger does on the view: refused (false) when it or an ancestor is not shown or it is
        /// disabled; else the touch listener sees down and up (and may consume them), a focusable view
        /// takes focus, and the click runs.
        /// </summary>
        public virtual bool Tap()
        {
            if (!IsShown || !Enabled) return false;
            var down = MotionEvent.Obtain(0, 0, MotionEventActions.Down, Width / 2f, Height / 2f, 0);
            var up = MotionEvent.Obtain(0, 10, MotionEventActions.Up, Width / 2f, Height / 2f, 0);
            if (DispatchTouch(down) | DispatchTouch(up)) return true;
            if (FocusableInTouchMode || this is Android.Widget.EditText) RequestFocus();
            PerformClick();
            return true;
        }

        bool DispatchTouch(MotionEvent e)
        {
            var consumed = false;
            if (touchListener != null) consumed = touchListener.OnTouch(this, e);
            if (!consumed && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                consumed = args.Handled;
            }
            return consumed;
        }

        /// <summary>
        /// This always gives false and does nothing; Android's onTouchEvent handles presses and
        /// clicks and gives true for a clickable or long-clickable view.
        /// </summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public bool RequestFocus()
        {
            // Focusable is not checked here, so any shown view takes focus; Android refuses focus
            // to a view that is not focusable.
            if (!IsShown) return false;
            var activity = FindActivity();
            var previous = activity?.CurrentFocus;
            if (previous == this) return true;
            previous?.SetFocused(false);
            SetFocused(true);
            if (activity != null) activity.CurrentFocusView = this;
            return true;
        }

        public void ClearFocus()
        {
            if (!IsFocused) return;
            SetFocused(false);
            var activity = FindActivity();
            if (activity != null && activity.CurrentFocusView == this) activity.CurrentFocusView = null;
        }

        void SetFocused(bool focused)
        {
            IsFocused = focused;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, focused));
        }

        Android.App.Activity FindActivity() => Context as Android.App.Activity;

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        public View FindViewById(int id) => id == -1 ? null : FindViewTraversal(id);
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public View FindViewWithTag(object tag) => FindViewWithTagTraversal(tag);
        internal virtual View FindViewWithTagTraversal(object tag) => Equals(Tag, tag) ? this : null;

        public bool Post(Action action) { Looper.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) => Handler.PostDelayed(action, delayMillis);
        public virtual void Invalidate() { }
        /// <summary>
        /// No layout pass runs, so views keep whatever Layout last gave them.
        /// </summary>
        public virtual void RequestLayout() { }

        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
        public interface IOnLongClickListener { bool OnLongClick(View v); }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; }
            public bool Handled { get; set; }
            public bool HasFocus { get; }
        }

        public override string ToString() => $"{GetType().Name}{(IdName != null ? " #" + IdName : Id > 0 ? " #" + Id : "")}";
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public ViewGroup(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public int ChildCount => children.Count;
        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        /// <summary>A snapshot of the children, in order.</summary>
        public IReadOnlyList<View> Children => children.ToArray();
        public int IndexOfChild(View child) => children.IndexOf(child);

        public void AddView(View child) => AddView(child, -1, null);
        public void AddView(View child, int index) => AddView(child, index, null);
        public void AddView(View child, LayoutParams lp) => AddView(child, -1, lp);
        public void AddView(View child, int width, int height) => AddView(child, -1, GenerateLayoutParams(width, height));

        public virtual void AddView(View child, int index, LayoutParams lp)
        {
            if (child == null) throw new Java.Lang.IllegalArgumentException("Cannot add a null child view to a ViewGroup");
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (lp != null) child.LayoutParameters = lp;
            else if (child.LayoutParameters == null) child.LayoutParameters = GenerateLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            // An index past the end appends the child here; Android throws
            // IndexOutOfBoundsException for an index greater than the child count.
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.Parent = this;
            OnViewAdded(child);
        }

        public virtual void RemoveView(View child)
        {
            if (children.Remove(child)) { child.Parent = null; OnViewRemoved(child); }
        }

        public void RemoveViewAt(int index) => RemoveView(GetChildAt(index));

        public virtual void RemoveAllViews()
        {
            foreach (var c in children.ToArray()) RemoveView(c);
        }

        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }

        /// <summary>The layout params this kind of group gives a child of the given size.</summary>
        public virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var c in children.ToArray())
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        internal override View FindViewWithTagTraversal(object tag)
        {
            if (Equals(Tag, tag)) return this;
            foreach (var c in children.ToArray())
            {
                var v = c.FindViewWithTagTraversal(tag);
                if (v != null) return v;
            }
            return null;
        }

        /// <summary>This view and all its descendants, depth first.</summary>
        public IEnumerable<View> Descendants()
        {
            foreach (var c in children.ToArray())
            {
                yield return c;
                if (c is ViewGroup g) foreach (var d in g.Descendants()) yield return d;
            }
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4,
        StateAlwaysVisible = 5, AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48
    }

    [Flags]
    public enum WindowManagerFlags
    {
        None = 0, KeepScreenOn = 128, Fullscreen = 1024, Secure = 8192, LayoutNoLimits = 512,
        TranslucentStatus = 67108864, TranslucentNavigation = 134217728, DrawsSystemBarBackgrounds = int.MinValue
    }

    /// <summary>An activity's window: flags and soft-input mode are kept.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Android.App.Activity activity) { this.activity = activity; }
        readonly Android.App.Activity activity;

        public SoftInput SoftInputMode { get; private set; }
        public WindowManagerFlags Flags { get; private set; }
        public Color StatusBarColor { get; set; }
        public Color NavigationBarColor { get; set; }
        /// <summary>
        /// The decor view here is the content view itself; on Android it is the window's outer view
        /// that holds the content.
        /// </summary>
        public View DecorView => activity.ContentView;
        public View CurrentFocus => activity.CurrentFocus;

        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;
        public Drawable BackgroundDrawable { get; private set; }
        public View FindViewById(int id) => activity.FindViewById(id);
    }

    public enum Keycode { Unknown = 0, Back = 4, Del = 67, Enter = 66, Menu = 82, Search = 84, DpadCenter = 23 }
    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4 }

    public class MotionEvent : Java.Lang.Object
    {
        float x, y;
        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked => Action;
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        /// <summary>
        /// Raw coordinates equal the view-relative ones here; Android's raw values are in screen
        /// coordinates.
        /// </summary>
        public float RawX => x;
        public float RawY => y;
        public float GetX() => x;
        public float GetY() => y;
        public int PointerCount => 1;

        /// <summary>
        /// metaState is ignored, and every event has exactly one pointer.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };

        /// <summary>
        /// Recycle does nothing here.
        /// </summary>
        public void Recycle() { }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7,
        ImeMaskAction = 255, ImeFlagNoExtractUi = 268435456, ImeFlagNoFullscreen = 33554432, ImeFlagNoEnterAction = 1073741824
    }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Flags]
    public enum ShowFlags { None = 0, Implicit = 1, Forced = 2 }

    /// <summary>The soft keyboard: only whether it is shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public static InputMethodManager Instance { get; } = new InputMethodManager();

        public bool IsKeyboardShown { get; private set; }
        /// <summary>
        /// This mirrors the keyboard flag; Android's isActive tells whether a view is active for
        /// the input method, not whether the keyboard is shown.
        /// </summary>
        public bool IsActive => IsKeyboardShown;

        /// <summary>
        /// The token and flags are ignored; one shared flag stands for the keyboard of every
        /// window.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var was = IsKeyboardShown;
            IsKeyboardShown = false;
            return was;
        }

        /// <summary>
        /// The view and flags are ignored, and the result is true even when the view has no focus.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags) { IsKeyboardShown = true; return true; }
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => IsKeyboardShown = !IsKeyboardShown;
    }
}
