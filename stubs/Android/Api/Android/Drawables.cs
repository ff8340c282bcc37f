// Stand-in for Android.Graphics.Drawables of Mono.Android: Drawable (loaded from the installed
// resources or a stream, keeping its resource name so the device can show it), BitmapDrawable,
// ColorDrawable, GradientDrawable (XML shapes).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        /// <summary>The drawable resource's name when loaded from resources (e.g. "header_001").</summary>
        public string ResourceName { get; set; }

        public Rect Bounds { get; private set; } = new Rect();
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public int Alpha { get; set; } = 255;
        public ColorFilter ColorFilter { get; private set; }
        public bool IsVisible { get; private set; } = true;

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
        public void SetBounds(Rect bounds) => Bounds = new Rect(bounds);
        public virtual void Draw(Canvas canvas) { }
        public virtual Drawable Mutate() => this;
        public void SetColorFilter(ColorFilter filter) => ColorFilter = filter;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void ClearColorFilter() => ColorFilter = null;
        public bool SetVisible(bool visible, bool restart) { var changed = IsVisible != visible; IsVisible = visible; return changed; }

        /// <summary>Decodes an image stream; null when it is not an image, as on Android.</summary>
        public static Drawable CreateFromStream(Stream stream, string srcName)
        {
            var bitmap = BitmapFactory.DecodeStream(stream);
            return bitmap == null ? null : new BitmapDrawable(bitmap) { ResourceName = srcName };
        }

        public static Drawable CreateFromPath(string pathName)
        {
            var bitmap = BitmapFactory.DecodeFile(pathName);
            return bitmap == null ? null : new BitmapDrawable(bitmap) { ResourceName = Path.GetFileNameWithoutExtension(pathName) };
        }

        /// <summary>Loads a resource file: an image, an XML shape, or (other XML) a plain named drawable.</summary>
        internal static Drawable FromFile(string file, string name)
        {
            Drawable result = null;
            if (file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var root = XDocument.Load(file).Root;
                    if (root.Name.LocalName == "shape")
                    {
                        var g = new GradientDrawable();
                        var solid = root.Element("solid");
                        var color = ResourceRegistry.ParseColorValue((string)solid?.Attribute(AndroidNs + "color"));
                        if (color.HasValue) g.SetColor(color.Value);
                        var size = root.Element("size");
                        g.SetSize(Dimension((string)size?.Attribute(AndroidNs + "width")), Dimension((string)size?.Attribute(AndroidNs + "height")));
                        result = g;
                    }
                    else if (root.Name.LocalName == "color")
                    {
                        var color = ResourceRegistry.ParseColorValue((string)root.Attribute(AndroidNs + "color"));
                        result = color.HasValue ? new ColorDrawable(color.Value) : null;
                    }
                }
                catch (System.Xml.XmlException) { }
            }
            else
            {
                var bitmap = BitmapFactory.DecodeFile(file);
                if (bitmap != null) result = new BitmapDrawable(bitmap);
            }
            result ??= new Drawable();
            result.ResourceName = name;
            return result;
        }

        internal static int Dimension(string value)
        {
            if (string.IsNullOrEmpty(value)) return -1;
            var number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            if (!float.TryParse(number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v)) return -1;
            var density = value.EndsWith("px") ? 1f : Resources.System.DisplayMetrics.Density;
            return (int)Math.Round(v * density);
        }

        public override string ToString() => ResourceName ?? GetType().Name;
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Resources res, Stream stream) { Bitmap = BitmapFactory.DecodeStream(stream); }

        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;

        public override void Draw(Canvas canvas)
        {
            if (Bitmap == null || Bounds.IsEmpty) return;
            var paint = new Paint();
            if (ColorFilter != null) paint.SetColorFilter(ColorFilter);
            canvas.DrawBitmap(Bitmap, null, Bounds, paint);
        }

        public override string ToString() => ResourceName ?? (Bitmap == null ? "bitmap (none)" : Bitmap.ToString());
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }

        public override void Draw(Canvas canvas)
        {
            if (!Bounds.IsEmpty) canvas.DrawRect(Bounds, new Paint { Color = Color });
        }

        public override string ToString() => ResourceName ?? "colour " + Color;
    }

    public class GradientDrawable : Drawable
    {
        public enum Orientation { TopBottom, TrBl, RightLeft, BrTl, BottomTop, BlTr, LeftRight, TlBr }

        int width = -1, height = -1;

        public GradientDrawable() { }
        public GradientDrawable(Orientation orientation, int[] colors) { Colors = colors; }

        public Color? Color { get; private set; }
        public int[] Colors { get; set; }
        public float CornerRadius { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color? StrokeColor { get; private set; }

        public void SetColor(Color color) => Color = color;
        public void SetColor(int argb) => Color = new Color(argb);
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = color; }
        public void SetSize(int width, int height) { this.width = width; this.height = height; }
        public override int IntrinsicWidth => width;
        public override int IntrinsicHeight => height;

        public override void Draw(Canvas canvas)
        {
            if (Color.HasValue && !Bounds.IsEmpty) canvas.DrawRect(Bounds, new Paint { Color = Color.Value });
        }

        public override string ToString() => ResourceName ?? (Color.HasValue ? "shape " + Color : "shape");
    }
}
