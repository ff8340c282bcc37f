// Stand-in for Android.Util and Android.Provider of Mono.Android: Log (to a writer), display
// metrics of the stand-in screen, XML attribute sets for inflated views, and Settings.Secure's
// Android id (given by the device).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android.Util
{
    public static class Log
    {
        /// <summary>Where log lines go (the device may replace it); Console.Error by default.</summary>
        public static TextWriter Writer { get; set; } = Console.Error;

        /// <summary>
        /// Every level returns 0 here, while Android's Log methods return the number of bytes
        /// written, and lines go to Writer rather than to logcat.
        /// </summary>
        static int Write(string level, string tag, string msg)
        {
            var w = Writer;
            if (w == null) return 0;
            lock (w) w.WriteLine($"{level}/{tag}: {msg}");
            return 0;
        }

        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, string msg, Exception tr) => Write("E", tag, msg + " " + tr);
        public static int Wtf(string tag, string msg) => Write("F", tag, msg);
        public static int Verbose(string tag, string format, params object[] args) => Write("V", tag, string.Format(format, args));
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
        public static int Info(string tag, string format, params object[] args) => Write("I", tag, string.Format(format, args));
        public static int Warn(string tag, string format, params object[] args) => Write("W", tag, string.Format(format, args));
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));
    }

    /// <summary>The stand-in screen: 1080x1920 pixels at density 3 (xxhdpi).</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed values here; on Android they are filled in from the real display.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
        public int DensityDpi { get; set; } = 480;
        public float ScaledDensity { get; set; } = 3f;
        public float Xdpi { get; set; } = 480f;
        public float Ydpi { get; set; } = 480f;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
                default: return value;
            }
        }
    }

    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string GetAttributeName(int index);
        string GetAttributeValue(int index);
        /// <summary>The value of an attribute by its local name (the namespace is not checked), or null.</summary>
        string GetAttributeValue(string namespaceUri, string name);
    }

    /// <summary>The attributes of one layout XML element.</summary>
    public class XmlAttributeSet : IAttributeSet
    {
        readonly List<(string Namespace, string Name, string Value)> items = new List<(string, string, string)>();

        public XmlAttributeSet(IEnumerable<(string Namespace, string Name, string Value)> attributes) { items.AddRange(attributes); }

        public int AttributeCount => items.Count;
        public string GetAttributeName(int index) => items[index].Name;
        public string GetAttributeValue(int index) => items[index].Value;
        public string GetAttributeNamespace(int index) => items[index].Namespace;

        public string GetAttributeValue(string namespaceUri, string name)
        {
            foreach (var a in items)
                if (a.Name == name && (namespaceUri == null || a.Namespace == namespaceUri)) return a.Value;
            // This second pass ignores the namespace, so a name in another namespace still matches
            // here; Android's attribute set matches the namespace too.
            foreach (var a in items)
                if (a.Name == name) return a.Value;
            return null;
        }

        /// <summary>Local name to value (the first one wins).</summary>
        public IDictionary<string, string> ToDictionary()
        {
            var d = new Dictionary<string, string>();
            foreach (var a in items) if (!d.ContainsKey(a.Name)) d[a.Name] = a.Value;
            return d;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>Set by the device: the phone's Android id.</summary>
            public static string DeviceAndroidId { get; set; } = "0000000000000000";

            /// <summary>Other secure settings the device may set.</summary>
            public static IDictionary<string, string> Values { get; } = new Dictionary<string, string>();

            /// <summary>
            /// The resolver is ignored here; values come only from DeviceAndroidId and Values,
            /// where Android queries the content resolver.
            /// </summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
                => name == AndroidId ? DeviceAndroidId : Values.TryGetValue(name, out var v) ? v : null;
        }
    }
}
