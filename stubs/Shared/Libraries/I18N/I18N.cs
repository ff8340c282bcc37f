// Stand-in for I18NPortable: I18N.Current loads the locale files embedded in the host assembly
// (<assembly>.<ResourcesFolder>.<locale><extension>) through the registered readers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace I18NPortable
{
    public interface ILocaleReader
    {
        Dictionary<string, string> Read(Stream stream);
    }

    public class PortableLanguage
    {
        public string Locale { get; set; }
        public string DisplayName { get; set; }
        public override string ToString() => DisplayName;
    }

    public interface II18N : INotifyPropertyChanged, IDisposable
    {
        string this[string key] { get; }
        PortableLanguage Language { get; set; }
        string Locale { get; set; }
        List<PortableLanguage> Languages { get; }
        II18N AddLocaleReader(ILocaleReader reader, string extension);
        string GetDefaultLocale();
        II18N Init(Assembly hostAssembly);
        II18N SetFallbackLocale(string locale);
        II18N SetLogger(Action<string> output);
        II18N SetNotFoundSymbol(string symbol);
        II18N SetResourcesFolder(string folderName);
        II18N SetThrowWhenKeyNotFound(bool enabled);
        string Translate(string key, params object[] args);
        string TranslateOrNull(string key, params object[] args);
        Dictionary<TEnum, string> TranslateEnumToDictionary<TEnum>();
        List<string> TranslateEnumToList<TEnum>();
        List<Tuple<TEnum, string>> TranslateEnumToTupleList<TEnum>();
    }

    public class I18N : II18N
    {
        static readonly Lazy<I18N> current = new Lazy<I18N>(() => new I18N());
        public static II18N Current => current.Value;

        readonly Dictionary<string, ILocaleReader> readers = new Dictionary<string, ILocaleReader>(StringComparer.OrdinalIgnoreCase);
        // locale -> resource name
        readonly Dictionary<string, string> resources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> strings = new Dictionary<string, string>();
        Dictionary<string, string> fallbackStrings = new Dictionary<string, string>();
        Assembly host;
        string locale;
        string fallbackLocale;
        string notFoundSymbol = "?";
        string resourcesFolder = "Locales";
        bool throwWhenNotFound;
        Action<string> logger;

        public event PropertyChangedEventHandler PropertyChanged;

        public string this[string key] => Translate(key);

        public string Locale
        {
            get => locale;
            set => Load(value);
        }

        public PortableLanguage Language
        {
            get => locale == null ? null : MakeLanguage(locale);
            set => Load(value?.Locale);
        }

        public List<PortableLanguage> Languages => resources.Keys.Select(MakeLanguage).ToList();

        public II18N AddLocaleReader(ILocaleReader reader, string extension)
        {
            readers[extension.StartsWith(".") ? extension : "." + extension] = reader;
            return this;
        }

        public II18N SetFallbackLocale(string locale) { fallbackLocale = locale; return this; }
        public II18N SetLogger(Action<string> output) { logger = output; return this; }
        public II18N SetNotFoundSymbol(string symbol) { notFoundSymbol = symbol ?? ""; return this; }
        public II18N SetResourcesFolder(string folderName) { resourcesFolder = folderName; return this; }
        public II18N SetThrowWhenKeyNotFound(bool enabled) { throwWhenNotFound = enabled; return this; }

        /// <summary>Finds the locale files in the assembly and loads the device's language, else the fallback, else the first.</summary>
        public II18N Init(Assembly hostAssembly)
        {
            host = hostAssembly;
            resources.Clear();
            var marker = "." + resourcesFolder + ".";
            foreach (var name in host.GetManifestResourceNames())
            {
                var at = name.IndexOf(marker, StringComparison.OrdinalIgnoreCase);
                if (at < 0) continue;
                var file = name.Substring(at + marker.Length);
                var ext = readers.Keys.FirstOrDefault(e => file.EndsWith(e, StringComparison.OrdinalIgnoreCase));
                if (ext == null) continue;
                resources[file.Substring(0, file.Length - ext.Length)] = name;
            }
            Log($"I18N: locales found: {string.Join(", ", resources.Keys)}");
            if (resources.Count == 0)
                throw new InvalidOperationException($"No locale files found in {host.GetName().Name} under {resourcesFolder}");

            fallbackStrings = fallbackLocale != null && resources.ContainsKey(fallbackLocale) ? ReadLocale(fallbackLocale) : new Dictionary<string, string>();
            Load(GetDefaultLocale());
            return this;
        }

        /// <summary>The device culture's locale when a file exists for it, else the fallback, else the first found.</summary>
        public string GetDefaultLocale()
        {
            var culture = CultureInfo.CurrentUICulture;
            if (resources.ContainsKey(culture.Name)) return culture.Name;
            if (resources.ContainsKey(culture.TwoLetterISOLanguageName)) return culture.TwoLetterISOLanguageName;
            if (fallbackLocale != null && resources.ContainsKey(fallbackLocale)) return fallbackLocale;
            return resources.Keys.FirstOrDefault();
        }

        void Load(string newLocale)
        {
            if (newLocale == null || !resources.ContainsKey(newLocale))
            {
                Log($"I18N: locale '{newLocale}' not available, using '{fallbackLocale}'");
                newLocale = fallbackLocale != null && resources.ContainsKey(fallbackLocale) ? fallbackLocale : resources.Keys.FirstOrDefault();
                if (newLocale == null) return;
            }
            strings = ReadLocale(newLocale);
            locale = newLocale;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        Dictionary<string, string> ReadLocale(string name)
        {
            var resource = resources[name];
            var reader = readers.First(r => resource.EndsWith(r.Key, StringComparison.OrdinalIgnoreCase)).Value;
            using (var stream = host.GetManifestResourceStream(resource))
                return reader.Read(stream) ?? new Dictionary<string, string>();
        }

        public string TranslateOrNull(string key, params object[] args)
        {
            if (key == null) return null;
            if (!strings.TryGetValue(key, out var text) && !fallbackStrings.TryGetValue(key, out text))
                return null;
            return args != null && args.Length > 0 ? string.Format(text, args) : text;
        }

        public string Translate(string key, params object[] args)
        {
            var text = TranslateOrNull(key, args);
            if (text != null) return text;
            Log($"I18N: key not found: '{key}' ({locale})");
            if (throwWhenNotFound)
                throw new KeyNotFoundException($"[I18N] '{locale}' key '{key}' not found");
            return notFoundSymbol + key + notFoundSymbol;
        }

        /// <summary>Enum values are translated with the key "&lt;EnumName&gt;&lt;Value&gt;", in enum order.</summary>
        public Dictionary<TEnum, string> TranslateEnumToDictionary<TEnum>() =>
            EnumValues<TEnum>().ToDictionary(v => v, v => Translate(typeof(TEnum).Name + v));

        public List<string> TranslateEnumToList<TEnum>() =>
            EnumValues<TEnum>().Select(v => Translate(typeof(TEnum).Name + v)).ToList();

        public List<Tuple<TEnum, string>> TranslateEnumToTupleList<TEnum>() =>
            EnumValues<TEnum>().Select(v => Tuple.Create(v, Translate(typeof(TEnum).Name + v))).ToList();

        static IEnumerable<TEnum> EnumValues<TEnum>()
        {
            if (!typeof(TEnum).IsEnum) throw new ArgumentException($"{typeof(TEnum).Name} is not an enum");
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
        }

        static PortableLanguage MakeLanguage(string name)
        {
            string display;
            try { display = CultureInfo.GetCultureInfo(name).NativeName; }
            catch (CultureNotFoundException) { display = name; }
            return new PortableLanguage { Locale = name, DisplayName = display };
        }

        void Log(string message) => logger?.Invoke(message);

        /// <summary>Unloads everything; the next Init starts over.</summary>
        public void Dispose()
        {
            strings = new Dictionary<string, string>();
            fallbackStrings = new Dictionary<string, string>();
            resources.Clear();
            readers.Clear();
            locale = null;
            host = null;
        }
    }
}
