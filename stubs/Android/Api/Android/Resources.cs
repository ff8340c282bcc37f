// Stand-in for Android.Content.Res of Mono.Android: the app's resources (ids from its generated
// Resource class, files from its installed Resources folder) and assets, as installed by the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Content.Res
{
    /// <summary>
    /// What the device installed: the app's Resource class (ids by type and name) and its Resources
    /// and Assets folders.
    /// </summary>
    public static class ResourceRegistry
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, Dictionary<string, int>> idsByType = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<int, (string Type, string Name)> namesById = new Dictionary<int, (string, string)>();
        static Dictionary<string, string> values;
        static int nextId = 0x7f990000;

        public static Type ResourceClass { get; private set; }
        public static string ResourcesDir { get; private set; }
        public static string AssetsDir { get; private set; }
        public static string PackageName { get; private set; } = "app";

        public static void Install(Type resourceClass, string resourcesDir, string assetsDir, string packageName)
        {
            lock (gate)
            {
                ResourceClass = resourceClass;
                ResourcesDir = resourcesDir;
                AssetsDir = assetsDir;
                if (!string.IsNullOrEmpty(packageName)) PackageName = packageName;
                idsByType.Clear(); namesById.Clear(); values = null;
                Add("id", "android:content", 0x01020002);
                if (resourceClass == null) return;
                foreach (var nested in resourceClass.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var type = TypeName(nested.Name);
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (field.FieldType != typeof(int)) continue;
                        var id = (int)field.GetValue(null);
                        Add(type, field.Name, id);
                    }
                }
            }
        }

        static string TypeName(string nestedClassName) => nestedClassName switch
        {
            "Animation" => "anim",
            "Attribute" => "attr",
            "Dimension" => "dimen",
            _ => nestedClassName.ToLowerInvariant(),
        };

        static void Add(string type, string name, int id)
        {
            if (!idsByType.TryGetValue(type, out var map)) idsByType[type] = map = new Dictionary<string, int>();
            map[name] = id;
            if (!namesById.ContainsKey(id)) namesById[id] = (type, name);
        }

        /// <summary>The id of a resource, 0 when there is none (exact name first, then ignoring case).</summary>
        public static int GetId(string type, string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            lock (gate)
            {
                if (!idsByType.TryGetValue(type, out var map)) return 0;
                if (map.TryGetValue(name, out var id)) return id;
                foreach (var kv in map)
                    if (string.Equals(kv.Key, name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
                return 0;
            }
        }

        /// <summary>The id of "@+id/name": the Resource class's, or a new one if it has none.</summary>
        public static int EnsureId(string type, string name)
        {
            lock (gate)
            {
                var id = GetId(type, name);
                if (id != 0) return id;
                id = nextId++;
                Add(type, name, id);
                return id;
            }
        }

        public static string GetName(int id) { lock (gate) return namesById.TryGetValue(id, out var n) ? n.Name : null; }
        public static string GetTypeName(int id) { lock (gate) return namesById.TryGetValue(id, out var n) ? n.Type : null; }

        /// <summary>The file of a resource in a folder of that type (any qualifier), or null.</summary>
        public static string FindFile(string type, string name)
        {
            if (ResourcesDir == null || name == null || !Directory.Exists(ResourcesDir)) return null;
            string loose = null;
            foreach (var dir in Directory.GetDirectories(ResourcesDir).OrderBy(d => d.Length))
            {
                var dirName = System.IO.Path.GetFileName(dir);
                if (!dirName.Equals(type, StringComparison.OrdinalIgnoreCase) && !dirName.StartsWith(type + "-", StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (var file in Directory.GetFiles(dir))
                {
                    var fileName = System.IO.Path.GetFileName(file);
                    var baseName = fileName.Split('.')[0];
                    if (baseName == name) return file;
                    if (loose == null && baseName.Equals(name, StringComparison.OrdinalIgnoreCase)) loose = file;
                }
            }
            return loose;
        }

        /// <summary>A value from values/*.xml ("color", "string", "dimen"...), references resolved; null if none.</summary>
        public static string GetValue(string type, string name)
        {
            lock (gate)
            {
                if (values == null) LoadValues();
                for (int i = 0; i < 10; i++)
                {
                    if (!values.TryGetValue(type + "/" + name, out var v)
                        && !values.TryGetValue(type + "/" + name.ToLowerInvariant(), out v)) return null;
                    if (v.StartsWith("@") && v.Contains("/"))
                    {
                        var parts = v.TrimStart('@').Split('/');
                        type = parts[0]; name = parts[1];
                        continue;
                    }
                    return v;
                }
                return null;
            }
        }

        static void LoadValues()
        {
            values = new Dictionary<string, string>();
            if (ResourcesDir == null || !Directory.Exists(ResourcesDir)) return;
            foreach (var dir in Directory.GetDirectories(ResourcesDir).Where(d => System.IO.Path.GetFileName(d).Equals("values", StringComparison.OrdinalIgnoreCase)))
                foreach (var file in Directory.GetFiles(dir, "*.xml"))
                {
                    XDocument doc;
                    try { doc = XDocument.Load(file); } catch { continue; }
                    foreach (var e in doc.Root.Elements())
                    {
                        var name = (string)e.Attribute("name");
                        if (name == null) continue;
                        var type = e.Name.LocalName == "item" ? (string)e.Attribute("type") ?? "item" : e.Name.LocalName;
                        values[type + "/" + name] = e.Value.Trim();
                        if (!values.ContainsKey(type + "/" + name.ToLowerInvariant())) values[type + "/" + name.ToLowerInvariant()] = e.Value.Trim();
                    }
                }
        }

        /// <summary>Parses a colour value: "#rgb", "#argb", "#rrggbb", "#aarrggbb", "@color/x", "@android:color/x".</summary>
        public static Color? ParseColorValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            if (value.StartsWith("@android:color/"))
            {
                var n = value.Substring("@android:color/".Length);
                return n switch { "white" => Color.White, "black" => Color.Black, "transparent" => Color.Transparent, _ => (Color?)null };
            }
            if (value.StartsWith("@color/")) return ParseColorValue(GetValue("color", value.Substring(7)));
            if (value.StartsWith("#"))
            {
                var hex = value.Substring(1);
                if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
                try { return Color.ParseColor("#" + hex); } catch { return null; }
            }
            return null;
        }
    }

    /// <summary>The app's resources: ids, drawables, colours, strings.</summary>
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Reads the same registry as any other Resources here, so it finds the app's resources,
        /// unlike Android, where the system resources hold only the framework's own.
        /// </summary>
        public static Resources System { get; } = new Resources();

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object { }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>
        /// defPackage is ignored in this stub, and a name that matches only when case is ignored
        /// still gives an id, unlike Android, where the lookup is case-sensitive.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (name == null) return 0;
            var colon = name.IndexOf(':');
            if (colon >= 0) name = name.Substring(colon + 1);
            var slash = name.IndexOf('/');
            if (slash >= 0) { defType = name.Substring(0, slash).TrimStart('@'); name = name.Substring(slash + 1); }
            return ResourceRegistry.GetId(defType, name);
        }

        public string GetResourceEntryName(int id) => ResourceRegistry.GetName(id) ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
        public string GetResourceTypeName(int id) => ResourceRegistry.GetTypeName(id) ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
        public string GetResourceName(int id) => ResourceRegistry.PackageName + ":" + GetResourceTypeName(id) + "/" + GetResourceEntryName(id);

        public Drawable GetDrawable(int id) => GetDrawable(id, null);

        /// <summary>Loads a drawable (or colour) resource; an unknown id throws, as on Android.</summary>
        public Drawable GetDrawable(int id, Theme theme)
        {
            var type = ResourceRegistry.GetTypeName(id);
            var name = ResourceRegistry.GetName(id);
            if (id == 0 || name == null)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            if (type == "color")
                return new ColorDrawable(GetColor(id)) { ResourceName = name };
            var file = ResourceRegistry.FindFile(type, name)
                ?? throw new NotFoundException($"Resource ID #0x{id:x} ({type}/{name}): no file");
            return Drawable.FromFile(file, name);
        }

        public Color GetColor(int id) => GetColor(id, null);

        /// <summary>
        /// The theme is ignored in this stub, unlike Android, which uses it to resolve themed
        /// colour values.
        /// </summary>
        public Color GetColor(int id, Theme theme)
        {
            var name = ResourceRegistry.GetName(id);
            var value = name == null ? null : ResourceRegistry.GetValue("color", name);
            return ResourceRegistry.ParseColorValue(value)
                ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        public string GetString(int id)
        {
            var name = ResourceRegistry.GetName(id);
            return (name == null ? null : ResourceRegistry.GetValue("string", name))
                ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        /// <summary>
        /// Only dp, dip and sp are scaled here, and sp uses Density. Android scales sp by the font
        /// scale and also converts pt, in and mm, which this stub returns unscaled.
        /// </summary>
        public float GetDimension(int id)
        {
            var name = ResourceRegistry.GetName(id);
            var value = name == null ? null : ResourceRegistry.GetValue("dimen", name);
            if (value == null) throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return float.Parse(new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray()), global::System.Globalization.CultureInfo.InvariantCulture)
                * (value.EndsWith("dp") || value.EndsWith("dip") || value.EndsWith("sp") ? DisplayMetrics.Density : 1f);
        }
    }

    /// <summary>The app's assets folder.</summary>
    public class AssetManager : Java.Lang.Object
    {
        public static AssetManager Instance { get; } = new AssetManager();

        string PathOf(string fileName)
            => global::System.IO.Path.Combine(ResourceRegistry.AssetsDir ?? "", fileName.TrimStart('/'));

        public Stream Open(string fileName)
        {
            var path = PathOf(fileName);
            if (ResourceRegistry.AssetsDir == null || !File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            return File.OpenRead(path);
        }

        public Stream Open(string fileName, Access accessMode) => Open(fileName);

        public string[] List(string path)
        {
            var dir = PathOf(path ?? "");
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFileSystemEntries(dir).Select(global::System.IO.Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }
    }

    public enum Access { Unknown = 0, Random = 1, Streaming = 2, Buffer = 3 }
}
