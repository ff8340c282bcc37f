// Stand-in for Android.Views.LayoutInflater of Mono.Android: builds a view tree from the app's
// installed Resources/layout/<name>.xml (System.Xml), mapping element names to view types (Android
// widgets, support/binding classes, the app's own views, by reflection) and applying the common
// android: attributes; every attribute is kept in View.XmlAttributes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Builds view trees by reading layout XML text from disk at run time, where Android reads
    /// compiled binary XML. Only a subset of android: attributes is applied, every attribute is
    /// copied to View.XmlAttributes, and ViewInflated fires for each created view; neither exists
    /// on Android.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly ConcurrentDictionary<string, Type> typeCache = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Raised for each view created from a layout element, after its attributes are applied.</summary>
        public static event Action<View> ViewInflated;

        protected LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        /// <summary>
        /// Each call makes a new inflater, where Android hands out the context's system-service
        /// inflater.
        /// </summary>
        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = ResourceRegistry.GetName(resource);
            if (name == null || ResourceRegistry.GetTypeName(resource) != "layout")
                throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " is not a layout");
            return Inflate(name, root, attachToRoot);
        }

        /// <summary>Inflates Resources/layout/<paramref name="layoutName"/>.xml.</summary>
        public virtual View Inflate(string layoutName, ViewGroup root, bool attachToRoot)
        {
            var file = ResourceRegistry.FindFile("layout", layoutName)
                ?? throw new Resources.NotFoundException("layout/" + layoutName + ": no file");
            var element = XDocument.Load(file).Root;

            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflateChildren(element, root, layoutName);
                return root;
            }

            var view = CreateViewFromElement(element, root, layoutName);
            if (view is ViewGroup group) InflateChildren(element, group, layoutName);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        void InflateChildren(XElement parentElement, ViewGroup parent, string layoutName)
        {
            foreach (var element in parentElement.Elements())
            {
                var name = element.Name.LocalName;
                // These elements are skipped. On Android, requestFocus gives the parent focus and
                // tag sets a tag on it.
                if (name == "requestFocus" || name == "tag") continue;
                if (name == "include")
                {
                    var layout = (string)element.Attribute("layout");
                    if (layout == null || !layout.StartsWith("@layout/")) throw new InflateException("<include /> needs a layout=\"@layout/...\"");
                    var before = parent.ChildCount;
                    Inflate(layout.Substring(8), parent, true);
                    if (parent.ChildCount > before)
                    {
                        var included = parent.GetChildAt(parent.ChildCount - 1);
                        // Only id and visibility carry over from the include element. Android also
                        // applies the include's layout_* attributes when both width and height are
                        // given.
                        var attrs = Attributes(element);
                        var id = attrs.GetAttributeValue(null, "id");
                        if (id != null) included.Id = ParseId(id);
                        var visibility = attrs.GetAttributeValue(null, "visibility");
                        if (visibility != null) included.Visibility = ParseVisibility(visibility);
                    }
                    continue;
                }
                var view = CreateViewFromElement(element, parent, layoutName);
                parent.AddView(view);
                if (view is ViewGroup group) InflateChildren(element, group, layoutName);
            }
        }

        static XmlAttributeSet Attributes(XElement element)
            => new XmlAttributeSet(element.Attributes().Where(a => !a.IsNamespaceDeclaration)
                .Select(a => (a.Name.NamespaceName, a.Name.LocalName, a.Value)));

        View CreateViewFromElement(XElement element, ViewGroup parent, string layoutName)
        {
            var name = element.Name.LocalName;
            if (name == "view") name = (string)element.Attribute("class") ?? name;
            var attrs = Attributes(element);
            var view = CreateView(name, Context, attrs)
                ?? throw new InflateException("Binary XML file: Error inflating class " + name);
            foreach (var kv in attrs.ToDictionary()) view.XmlAttributes[kv.Key] = kv.Value;
            view.LayoutName = layoutName;
            view.ElementName = name;
            ApplyAttributes(view, attrs, parent);
            ViewInflated?.Invoke(view);
            return view;
        }

        /// <summary>Creates the view for an element name; override to create other views.</summary>
        public virtual View CreateView(string name, Context context, IAttributeSet attrs)
        {
            var type = ResolveViewType(name);
            if (type == null)
            {
                // Android throws InflateException for an unknown class; this stub falls back to a
                // FrameLayout and only logs.
                Log.Warn("LayoutInflater", "No view class for <" + name + ">; using a plain view group");
                return new FrameLayout(context, attrs);
            }
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (withAttrs != null) return (View)Invoke(withAttrs, context, attrs);
            // Falls back to a Context-only constructor. Android needs the (Context, AttributeSet)
            // constructor and fails without it.
            var withContext = type.GetConstructor(new[] { typeof(Context) });
            if (withContext != null) return (View)Invoke(withContext, context);
            throw new InflateException("Binary XML file: Error inflating class " + name + ": no (Context[, IAttributeSet]) constructor");
        }

        static object Invoke(ConstructorInfo ctor, params object[] args)
        {
            try { return ctor.Invoke(args); }
            catch (TargetInvocationException e) { throw new InflateException("Binary XML file: Error inflating class " + ctor.DeclaringType.FullName, e.InnerException); }
        }

        /// <summary>
        /// The view type for an element: a bare name is an Android widget or view; a dotted name is
        /// looked up among loaded view types by full name (ignoring case), then by its last segment.
        /// </summary>
        public static Type ResolveViewType(string name)
        {
            if (typeCache.TryGetValue(name, out var cached)) return cached;
            Type found = null;
            if (!name.Contains('.'))
                found = typeof(View).Assembly.GetType("Android.Widget." + name) ?? typeof(View).Assembly.GetType("Android.Views." + name);
            if (found == null)
            {
                var viewTypes = ViewTypes();
                // A bare name also matches any loaded view type by simple name, and a dotted name
                // matches ignoring case or by its last segment alone. Android needs the exact
                // class name.
                if (!name.Contains('.'))
                    found = viewTypes.FirstOrDefault(t => t.Name == name);
                else
                {
                    var simple = name.Substring(name.LastIndexOf('.') + 1);
                    found = viewTypes.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                        ?? viewTypes.FirstOrDefault(t => t.Name == simple && t.Assembly != typeof(View).Assembly)
                        ?? viewTypes.FirstOrDefault(t => t.Name == simple);
                }
            }
            if (found != null && typeof(View).IsAssignableFrom(found)) typeCache[name] = found;
            else found = null;
            return found;
        }

        static readonly object viewTypesGate = new object();
        static List<Type> viewTypes;
        static int viewTypesAssemblyCount;

        /// <summary>The concrete view classes of the loaded assemblies (rescanned when more are loaded).</summary>
        static List<Type> ViewTypes()
        {
            lock (viewTypesGate)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (viewTypes != null && assemblies.Length == viewTypesAssemblyCount) return viewTypes;
                viewTypesAssemblyCount = assemblies.Length;
                viewTypes = assemblies
                    .Where(a => !a.IsDynamic && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft") && !a.FullName.StartsWith("netstandard"))
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                    .Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                    .ToList();
                return viewTypes;
            }
        }

        static float Density => Resources.System.DisplayMetrics.Density;

        internal static int ParseId(string value)
        {
            // "@+id/x", "@id/x", "@android:id/x"
            var slash = value.IndexOf('/');
            if (!value.StartsWith("@") || slash < 0) return -1;
            var name = value.Substring(slash + 1);
            return value.Contains("android:") ? ResourceRegistry.EnsureId("id", "android:" + name) : ResourceRegistry.EnsureId("id", name);
        }

        static ViewStates ParseVisibility(string value)
            => value == "gone" ? ViewStates.Gone : value == "invisible" ? ViewStates.Invisible : ViewStates.Visible;

        static int ParseSize(string value)
        {
            // A missing width or height gives wrap_content. Android throws, asking for a
            // layout_width or layout_height attribute.
            if (value == null) return ViewGroup.LayoutParams.WrapContent;
            if (value == "match_parent" || value == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            if (value == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            return ParseDimension(value) ?? ViewGroup.LayoutParams.WrapContent;
        }

        static int? ParseDimension(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            if (value.StartsWith("@dimen/"))
                value = ResourceRegistry.GetValue("dimen", value.Substring(7));
            if (value == null) return null;
            var number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            if (!float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return null;
            // Every unit except px is scaled by Density. Android scales sp by the font scale and
            // converts pt, in and mm on their own terms, so "12sp" comes out as 12 times Density
            // here.
            return (int)Math.Round(value.EndsWith("px") ? v : v * Density);
        }

        static string ResolveString(string value)
        {
            if (value == null) return null;
            if (value.StartsWith("@string/")) return ResourceRegistry.GetValue("string", value.Substring(8)) ?? value;
            return value.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        /// <summary>A drawable attribute value: "@drawable/x", "@mipmap/x", "@color/x" or "#colour".</summary>
        internal static Drawable ResolveDrawable(Context context, string value)
        {
            if (string.IsNullOrEmpty(value) || value == "@null") return null;
            var colour = ResourceRegistry.ParseColorValue(value);
            if (colour.HasValue) return new ColorDrawable(colour.Value) { ResourceName = value.StartsWith("@") ? value.Substring(value.IndexOf('/') + 1) : null };
            var slash = value.IndexOf('/');
            if (!value.StartsWith("@") || slash < 0) return null;
            var type = value.Substring(1, slash - 1).Replace("android:", "");
            var name = value.Substring(slash + 1);
            var id = ResourceRegistry.GetId(type, name);
            if (id != 0)
            {
                try { return (context?.Resources ?? Resources.System).GetDrawable(id); }
                catch (Resources.NotFoundException) { }
            }
            var file = ResourceRegistry.FindFile(type, name);
            // A drawable that cannot be found gives an empty Drawable carrying only the name.
            // Android throws Resources.NotFoundException instead.
            return file != null ? Drawable.FromFile(file, name) : new Drawable { ResourceName = name };
        }

        static InputTypes ParseInputType(string value)
        {
            InputTypes t = 0;
            foreach (var part in value.Split('|').Select(p => p.Trim()))
                switch (part)
                {
                    case "text": t |= InputTypes.ClassText; break;
                    case "textCapCharacters": t |= InputTypes.ClassText | InputTypes.TextFlagCapCharacters; break;
                    case "textCapWords": t |= InputTypes.ClassText | InputTypes.TextFlagCapWords; break;
                    case "textCapSentences": t |= InputTypes.ClassText | InputTypes.TextFlagCapSentences; break;
                    case "textNoSuggestions": t |= InputTypes.ClassText | InputTypes.TextFlagNoSuggestions; break;
                    case "textMultiLine": t |= InputTypes.ClassText | InputTypes.TextFlagMultiLine; break;
                    case "textEmailAddress": t |= InputTypes.ClassText | InputTypes.TextVariationEmailAddress; break;
                    case "textPersonName": t |= InputTypes.ClassText | InputTypes.TextVariationPersonName; break;
                    case "textPassword": t |= InputTypes.ClassText | InputTypes.TextVariationPassword; break;
                    case "textUri": t |= InputTypes.ClassText | InputTypes.TextVariationUri; break;
                    case "number": t |= InputTypes.ClassNumber; break;
                    case "numberDecimal": t |= InputTypes.ClassNumber | InputTypes.NumberFlagDecimal; break;
                    case "numberSigned": t |= InputTypes.ClassNumber | InputTypes.NumberFlagSigned; break;
                    case "phone": t |= InputTypes.ClassPhone; break;
                    case "date": t |= InputTypes.ClassDatetime | InputTypes.DatetimeVariationDate; break;
                    case "none": break;
                }
            return t;
        }

        static ImeAction ParseImeOptions(string value)
        {
            // Only the first action found is kept, and flags such as flagNoExtractUi are dropped.
            // Android combines all the options.
            foreach (var part in value.Split('|'))
                switch (part.Trim())
                {
                    case "actionDone": return ImeAction.Done;
                    case "actionNext": return ImeAction.Next;
                    case "actionGo": return ImeAction.Go;
                    case "actionSearch": return ImeAction.Search;
                    case "actionSend": return ImeAction.Send;
                    case "actionNone": return ImeAction.None;
                    case "actionPrevious": return ImeAction.Previous;
                }
            return ImeAction.Unspecified;
        }

        static GravityFlags ParseGravity(string value)
        {
            GravityFlags g = 0;
            foreach (var part in value.Split('|').Select(p => p.Trim()))
                switch (part)
                {
                    case "left": g |= GravityFlags.Left; break;
                    case "right": g |= GravityFlags.Right; break;
                    case "top": g |= GravityFlags.Top; break;
                    case "bottom": g |= GravityFlags.Bottom; break;
                    case "center": g |= GravityFlags.Center; break;
                    case "center_vertical": g |= GravityFlags.CenterVertical; break;
                    case "center_horizontal": g |= GravityFlags.CenterHorizontal; break;
                    case "start": g |= GravityFlags.Start; break;
                    case "end": g |= GravityFlags.End; break;
                }
            return g;
        }

        static bool IsTrue(string value) => value == "true";

        /// <summary>Applies the android: attributes the stand-in views keep.</summary>
        void ApplyAttributes(View view, XmlAttributeSet attrs, ViewGroup parent)
        {
            string A(string name) => attrs.GetAttributeValue(null, name);

            var lpWidth = ParseSize(A("layout_width"));
            var lpHeight = ParseSize(A("layout_height"));
            var lp = parent != null ? parent.GenerateLayoutParams(lpWidth, lpHeight) : new ViewGroup.MarginLayoutParams(lpWidth, lpHeight);
            if (lp is ViewGroup.MarginLayoutParams m)
            {
                var all = ParseDimension(A("layout_margin"));
                m.SetMargins(ParseDimension(A("layout_marginLeft") ?? A("layout_marginStart")) ?? all ?? 0,
                    ParseDimension(A("layout_marginTop")) ?? all ?? 0,
                    ParseDimension(A("layout_marginRight") ?? A("layout_marginEnd")) ?? all ?? 0,
                    ParseDimension(A("layout_marginBottom")) ?? all ?? 0);
            }
            if (lp is LinearLayout.LayoutParams llp && A("layout_weight") is string weight
                && float.TryParse(weight, NumberStyles.Float, CultureInfo.InvariantCulture, out var w)) llp.Weight = w;
            view.LayoutParameters = lp;

            if (A("id") is string id) view.Id = ParseId(id);
            if (A("visibility") is string visibility) view.Visibility = ParseVisibility(visibility);
            if (A("enabled") is string enabled) view.Enabled = IsTrue(enabled);
            if (A("clickable") is string clickable) view.Clickable = IsTrue(clickable);
            if (A("focusable") is string focusable) view.Focusable = IsTrue(focusable);
            if (A("focusableInTouchMode") is string fitm) view.FocusableInTouchMode = IsTrue(fitm);
            if (A("tag") is string tag) view.Tag = ResolveString(tag);
            if (A("contentDescription") is string cd) view.ContentDescription = ResolveString(cd);
            if (A("alpha") is string alpha && float.TryParse(alpha, NumberStyles.Float, CultureInfo.InvariantCulture, out var a)) view.Alpha = a;
            if (A("rotation") is string rotation && float.TryParse(rotation, NumberStyles.Float, CultureInfo.InvariantCulture, out var r)) view.Rotation = r;
            var pad = ParseDimension(A("padding"));
            if (pad.HasValue || A("paddingLeft") != null || A("paddingTop") != null || A("paddingRight") != null || A("paddingBottom") != null)
                view.SetPadding(ParseDimension(A("paddingLeft") ?? A("paddingStart")) ?? pad ?? 0, ParseDimension(A("paddingTop")) ?? pad ?? 0,
                    ParseDimension(A("paddingRight") ?? A("paddingEnd")) ?? pad ?? 0, ParseDimension(A("paddingBottom")) ?? pad ?? 0);
            if (A("background") is string background) view.Background = ResolveDrawable(Context, background);

            if (view is TextView tv)
            {
                if (A("inputType") is string inputType) tv.InputType = ParseInputType(inputType);
                if (A("imeOptions") is string ime) tv.ImeOptions = ParseImeOptions(ime);
                if (A("maxLength") is string maxLength && int.TryParse(maxLength, out var max))
                    tv.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(max) });
                if (A("textAllCaps") is string allCaps) tv.SetAllCaps(IsTrue(allCaps));
                if (A("gravity") is string gravity) tv.Gravity = ParseGravity(gravity);
                if (A("maxLines") is string maxLines && int.TryParse(maxLines, out var ml)) tv.SetMaxLines(ml);
                if (A("singleLine") is string single && IsTrue(single)) tv.SetSingleLine(true);
                if (A("hint") is string hint) tv.Hint = ResolveString(hint);
                if (A("textColor") is string textColor && ResourceRegistry.ParseColorValue(textColor) is Android.Graphics.Color c) tv.SetTextColor(c);
                if (A("textColorHint") is string hintColor && ResourceRegistry.ParseColorValue(hintColor) is Android.Graphics.Color hc) tv.SetHintTextColor(hc);
                if (A("textSize") is string textSize)
                {
                    // The unit is stripped, so "12px" sets 12 in TextView's default sp. Android
                    // honours the written unit.
                    var number = new string(textSize.TakeWhile(ch => char.IsDigit(ch) || ch == '.').ToArray());
                    if (float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var ts)) tv.TextSize = ts;
                }
                if (A("textStyle") is string textStyle)
                    tv.Typeface = Android.Graphics.Typeface.Create(Android.Graphics.Typeface.Default,
                        textStyle.Contains("bold") && textStyle.Contains("italic") ? Android.Graphics.TypefaceStyle.BoldItalic
                        : textStyle.Contains("bold") ? Android.Graphics.TypefaceStyle.Bold
                        : textStyle.Contains("italic") ? Android.Graphics.TypefaceStyle.Italic : Android.Graphics.TypefaceStyle.Normal);
                if (A("text") is string text) tv.Text = ResolveString(text);
            }
            if (view is CompoundButton cb && A("checked") is string isChecked) cb.Checked = IsTrue(isChecked);
            if (view is ImageView iv && A("src") is string src) iv.SetImageDrawable(ResolveDrawable(Context, src));
            if (view is LinearLayout ll)
            {
                if (A("orientation") is string orientation) ll.Orientation = orientation == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
                if (A("gravity") is string gravity) ll.Gravity = ParseGravity(gravity);
            }
            if (view is Spinner sp && A("prompt") is string prompt) sp.Prompt = ResolveString(prompt);
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception inner) : base(message + ": " + inner?.Message, inner) { }
    }
}
