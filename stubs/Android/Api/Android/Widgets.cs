// Stand-in for Android.Widget (and Android.Views.TextureView) of Mono.Android: text views with
// filters, text and editor-action events; buttons, compound buttons and radio groups; image views
// keeping their drawable; layouts; progress bar; toast; the camera preview's TextureView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        IInputFilter[] filters = new IInputFilter[0];
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public TextView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>Setting it runs the input filters, then the watchers and TextChanged (always, as Android's setText).</summary>
        public virtual string Text { get => text; set => SetText(value); }

        public void SetText(string value)
        {
            value ??= "";
            foreach (var f in filters)
                value = f.FilterFormatted(value, 0, value.Length, text, 0, text.Length) ?? value;
            var old = text;
            foreach (var w in watchers.ToArray()) w.BeforeTextChanged(old, 0, old.Length, value.Length);
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, value.Length));
            text = value;
            foreach (var w in watchers.ToArray()) w.OnTextChanged(text, 0, old.Length, text.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
            // A fresh editable is built, so edits a watcher makes to it do not reach the view's
            // text; an Android EditText passes its own editable, so such edits apply.
            var editable = new Editable(text);
            foreach (var w in watchers.ToArray()) w.AfterTextChanged(editable);
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
        }

        public void SetText(int resid) => SetText(Resources.GetString(resid));
        public void Append(string more) => SetText(text + more);
        public int Length() => text.Length;

        public string Hint { get; set; }
        public void SetHint(int resid) => Hint = Resources.GetString(resid);

        /// <summary>The text colour set (null: the theme's default).</summary>
        public Color? TextColor { get; private set; }
        public int CurrentTextColor => (TextColor ?? Color.Black).ToArgb();
        public void SetTextColor(Color color) => TextColor = color;
        public Color? HintTextColor { get; private set; }
        public void SetHintTextColor(Color color) => HintTextColor = color;

        public Typeface Typeface { get; set; }
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = style == TypefaceStyle.Normal ? tf : Typeface.Create(tf, style);

        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; } = 14f;
        /// <summary>
        /// The unit is ignored and the size is stored as given; Android converts it to pixels, so
        /// its TextSize reads in pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public bool AllCaps { get; private set; }
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
        public int MaxLines { get; private set; } = int.MaxValue;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;
        public void SetLines(int lines) => MaxLines = lines;

        public virtual InputTypes InputType { get; set; }
        public ImeAction ImeOptions { get; set; }

        public IInputFilter[] GetFilters() => (IInputFilter[])filters.Clone();
        public void SetFilters(IInputFilter[] filters) => this.filters = filters?.ToArray() ?? new IInputFilter[0];

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);

        /// <summary>
        /// The keyboard's action key (the device's "done"): EditorAction handlers first; if none
        /// handled it, Done hides the keyboard and Next moves nothing (no focus order here).
        /// </summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            RequestFocus();
            var handled = false;
            if (EditorAction != null)
            {
                var e = new EditorActionEventArgs(true, actionCode, null);
                EditorAction(this, e);
                handled = e.Handled;
            }
            if (!handled && actionCode == ImeAction.Done)
                InputMethodManager.Instance.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
        }

        public override bool Tap()
        {
            var tapped = base.Tap();
            if (tapped && this is EditText) InputMethodManager.Instance.ShowSoftInput(this, ShowFlags.None);
            return tapped;
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }

        public override string ToString() => base.ToString() + " \"" + text + "\"";
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; FocusableInTouchMode = true; InputType = InputTypes.ClassText; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; FocusableInTouchMode = true; InputType = InputTypes.ClassText; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        /// <summary>
        /// No range check is made here; Android throws IndexOutOfBoundsException for a position
        /// outside the text.
        /// </summary>
        public void SetSelection(int index) { SelectionStart = SelectionEnd = index; }
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
        public void SelectAll() => SetSelection(0, Text.Length);
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Clickable = true; }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                OnCheckedChanged(value);
            }
        }

        internal virtual void OnCheckedChanged(bool value) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>A click toggles, then the click handlers run (as Android's CompoundButton).</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }

        public override string ToString() => base.ToString() + (Checked ? " [x]" : " [ ]");
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A radio button cannot be unchecked by a click.</summary>
        public override void Toggle() { if (!Checked) Checked = true; }

        internal override void OnCheckedChanged(bool value)
        {
            if (Parent is RadioGroup group) group.ChildCheckedChanged(this, value);
        }
    }

    public class LinearLayout : ViewGroup
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public LinearLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Orientation Orientation { get; set; }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        public override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public class RadioGroup : LinearLayout
    {
        bool updating;

        public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }

        public int CheckedRadioButtonId { get; private set; } = -1;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>Checks the radio button with this id (and unchecks the others); -1 clears.</summary>
        public void Check(int id)
        {
            if (id != -1 && id == CheckedRadioButtonId) return;
            updating = true;
            try
            {
                if (CheckedRadioButtonId != -1 && FindViewById(CheckedRadioButtonId) is RadioButton old) old.Checked = false;
                if (id != -1 && FindViewById(id) is RadioButton now) now.Checked = true;
            }
            finally { updating = false; }
            SetCheckedId(id);
        }

        public void ClearCheck() => Check(-1);

        void SetCheckedId(int id)
        {
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, id));
        }

        internal void ChildCheckedChanged(RadioButton button, bool isChecked)
        {
            if (updating || !isChecked) return;
            updating = true;
            try
            {
                if (CheckedRadioButtonId != -1 && CheckedRadioButtonId != button.Id && FindViewById(CheckedRadioButtonId) is RadioButton old)
                    old.Checked = false;
            }
            finally { updating = false; }
            SetCheckedId(button.Id);
        }

        public override void OnViewAdded(View child)
        {
            if (child is RadioButton rb)
            {
                // The id comes from the resource registry under a made-up name here, where
                // Android's RadioGroup generates a view id.
                if (rb.Id == -1) rb.Id = Android.Content.Res.ResourceRegistry.EnsureId("id", "radio_" + Guid.NewGuid().ToString("N"));
                if (rb.Checked)
                {
                    updating = true;
                    try { if (CheckedRadioButtonId != -1 && FindViewById(CheckedRadioButtonId) is RadioButton old) old.Checked = false; }
                    finally { updating = false; }
                    SetCheckedId(rb.Id);
                }
            }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(RadioGroup group, int checkedId) { Group = group; CheckedId = checkedId; }
            public RadioGroup Group { get; }
            public int CheckedId { get; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public FrameLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7,
        AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12,
        CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public RelativeLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> rules = new Dictionary<LayoutRules, int>();
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public void AddRule(LayoutRules verb) => rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => rules[verb] = subject;
            public void RemoveRule(LayoutRules verb) => rules.Remove(verb);
            public IReadOnlyDictionary<LayoutRules, int> Rules => rules;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public ImageView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public Drawable Drawable { get; private set; }
        /// <summary>What the view shows, for the device's screen: the drawable's resource name, "bitmap WxH", or "(none)".</summary>
        public string ImageDescription => Drawable?.ToString() ?? "(none)";

        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        /// <summary>0 clears the image; an unknown id logs and clears it, as on Android.</summary>
        public virtual void SetImageResource(int resId)
        {
            if (resId == 0) { Drawable = null; return; }
            try { Drawable = Resources.GetDrawable(resId); }
            catch (Android.Content.Res.Resources.NotFoundException e)
            {
                Log.Warn("ImageView", "Unable to find resource: " + resId + " " + e.Message);
                Drawable = null;
            }
        }

        public virtual void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(bm);

        ScaleType scaleType = ScaleType.FitCenter;
        public ScaleType GetScaleType() => scaleType;
        public void SetScaleType(ScaleType type) => scaleType = type;
        public bool AdjustViewBounds { get; set; }
        public ColorFilter ColorFilter { get; private set; }
        public void SetColorFilter(Color color) => ColorFilter = new PorterDuffColorFilter(color, PorterDuff.Mode.SrcAtop);
        public void SetColorFilter(ColorFilter filter) => ColorFilter = filter;
        public void ClearColorFilter() => ColorFilter = null;

        public sealed class ScaleType : Java.Lang.Object
        {
            ScaleType(string name) { Name = name; }
            public string Name { get; }
            public static ScaleType Center { get; } = new ScaleType("CENTER");
            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
            public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");
            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");
            public static ScaleType FitEnd { get; } = new ScaleType("FIT_END");
            public static ScaleType FitStart { get; } = new ScaleType("FIT_START");
            public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");
            public static ScaleType Matrix { get; } = new ScaleType("MATRIX");
            public override string ToString() => Name;
        }

        public override string ToString() => base.ToString() + " [" + ImageDescription + "]";
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { Clickable = true; Focusable = true; }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        /// <summary>Raised with the text of each toast shown (the device prints it).</summary>
        public static event Action<string> Shown;

        Toast(string text, ToastLength duration) { Text = text; Duration = duration; }

        public string Text { get; private set; }
        public ToastLength Duration { get; set; }

        /// <summary>
        /// The context is ignored here.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.Resources.GetString(resId), duration);
        public void SetText(string text) => Text = text;
        /// <summary>
        /// Nothing is displayed; Show only raises Shown with the text.
        /// </summary>
        public void Show() => Shown?.Invoke(Text);
        /// <summary>
        /// Cancel does nothing here.
        /// </summary>
        public void Cancel() { }
    }
}

namespace Android.Views
{
    /// <summary>Shows a camera preview; its surface becomes available once the screen is laid out.</summary>
    public class TextureView : View
    {
        ISurfaceTextureListener listener;

        public TextureView(Context context) : base(context) { }
        public TextureView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextureView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        public SurfaceTexture SurfaceTexture { get; private set; }
        public bool IsAvailable => SurfaceTexture != null;

        /// <summary>Setting it schedules OnSurfaceTextureAvailable after the current UI work (the first layout).</summary>
        public ISurfaceTextureListener SurfaceTextureListener
        {
            get => listener;
            set
            {
                listener = value;
                Android.OS.Looper.Post(MakeAvailable);
            }
        }

        /// <summary>
        /// Only the available callback is made here; size-changed and updated are never invoked,
        /// while Android calls them after size changes and for each new frame.
        /// </summary>
        void MakeAvailable()
        {
            if (SurfaceTexture != null || listener == null) return;
            // With no size given, the preview is a 1080x1080 square of the 1080-wide screen.
            var w = Width > 0 ? Width : 1080;
            var h = Height > 0 ? Height : 1080;
            SurfaceTexture = new SurfaceTexture();
            SurfaceTexture.SetDefaultBufferSize(w, h);
            listener.OnSurfaceTextureAvailable(SurfaceTexture, w, h);
        }

        /// <summary>The view leaves the screen (its activity is destroyed).</summary>
        public void DestroySurface()
        {
            var st = SurfaceTexture;
            if (st == null) return;
            SurfaceTexture = null;
            if (listener == null || listener.OnSurfaceTextureDestroyed(st)) st.Release();
        }

        public interface ISurfaceTextureListener
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }
}
