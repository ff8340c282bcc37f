/*
 * Adapts the shared I18N.Current instance to II18N, so callers get translations through an
 * injectable object. Every member forwards to that one global instance, so settings changed here
 * affect all its users. The indexer adds a brand-specific lookup, and Translate formats through
 * it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using I18NPortable;
using SellOutApp.Core.Services;

namespace SellOutApp.Core.Helpers
{
    public class TranslationHelper : II18N, INotifyPropertyChanged
    {
        public string this[string key]
        {
            get
            {
                // Tries the brand-suffixed key first and falls back to the plain key when that
                // yields null. For example, key "Welcome" with brand code "X" looks up
                // "Welcome.X", then "Welcome".
                return I18N.Current.TranslateOrNull(key + "." + SettingsWrapper.LaunchBrandCode) ?? I18N.Current.Translate(key);
            }
          
        }
        

        /// <summary>
        /// Setting this changes the language of the global instance, not just this wrapper.
        /// </summary>
        public PortableLanguage Language
        {
            get => I18N.Current.Language;
            set => I18N.Current.Language = value;
        }

        public string Locale
        {
            get => I18N.Current.Locale;
            set => I18N.Current.Locale = value;
        }

        public List<PortableLanguage> Languages => I18N.Current.Languages;

        public event PropertyChangedEventHandler PropertyChanged;

        public II18N AddLocaleReader(ILocaleReader reader, string extension)
        {
            return I18N.Current.AddLocaleReader(reader, extension);
        }
        /// <summary>
        /// Disposes the shared I18N.Current, which ends it for every other user too.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)I18N.Current).Dispose();
        }
        public string GetDefaultLocale()
        {
            return I18N.Current.GetDefaultLocale();
        }
        public II18N Init(Assembly hostAssembly)
        {
            return I18N.Current.Init(hostAssembly);
        }

        public II18N SetFallbackLocale(string locale)
        {
            return I18N.Current.SetFallbackLocale(locale);
        }
        public II18N SetLogger(Action<string> output)
        {
            return I18N.Current.SetLogger(output);
        }

        public II18N SetNotFoundSymbol(string symbol)
        {
            return I18N.Current.SetNotFoundSymbol(symbol);
        }
        public II18N SetResourcesFolder(string folderName)
        {
            return I18N.Current.SetResourcesFolder(folderName);
        }

        public II18N SetThrowWhenKeyNotFound(bool enabled)
        {
            return I18N.Current.SetThrowWhenKeyNotFound(enabled);
        }

        /// <summary>
        /// Goes through the indexer, so brand overrides apply, then fills {0}-style placeholders
        /// from args with string.Format.
        /// </summary>
        public string Translate(string key, params object[] args)
        {
            return string.Format(this[key], args);
        }
        public Dictionary<TEnum, string> TranslateEnumToDictionary<TEnum>()
        {
            return I18N.Current.TranslateEnumToDictionary<TEnum>();
        }
        public List<string> TranslateEnumToList<TEnum>()
        {
            return I18N.Current.TranslateEnumToList<TEnum>();
        }
        public List<Tuple<TEnum, string>> TranslateEnumToTupleList<TEnum>()
        {
            return I18N.Current.TranslateEnumToTupleList<TEnum>();
        }
        /// <summary>
        /// Forwards directly to the library, so it skips the brand-suffixed lookup that the indexer
        /// and Translate do.
        /// </summary>
        public string TranslateOrNull(string key, params object[] args)
        {
            return I18N.Current.TranslateOrNull(key, args);
        }
    }
}
