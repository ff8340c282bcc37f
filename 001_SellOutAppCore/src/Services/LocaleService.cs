/*
 * Initializes I18NPortable with English as fallback and a JSON key-value reader for this
 * assembly's ".json" locale files, skipping setup once a locale is set.
 */
using I18NPortable;
using I18NPortable.JsonReader;
using System.Reflection;

namespace SellOutApp.Core.Services
{
    public static class LocaleService
    {
        public static void Initialize()
        {
            // Read all available locale files
            if (I18N.Current.Locale == null)
            {
                I18N.Current
                    .SetFallbackLocale("en")
                    .AddLocaleReader(new JsonKvpReader(), ".json")
                    .Init(typeof(LocaleService).GetTypeInfo().Assembly);
            }
        }
    }
}
