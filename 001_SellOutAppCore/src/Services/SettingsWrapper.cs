/*
 * Gives static access to app settings from three sources: a JSON configuration file read through a
 * settings service, override values held in static fields, and device preferences for the seller
 * name. The launch brand code is the pivot. Brand maps it to a brand value, and the scan types,
 * prefix, regex patterns and date limits all switch on that brand. Changing LaunchBrandCode
 * therefore changes all of them on their next read. BrandForEanOrReference works separately and
 * infers a brand from a scanned code by trying patterns in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using MvvmCross;
using Newtonsoft.Json.Linq;
using SellOutApp.Core.Services.Interfaces;
using Xamarin.Essentials;

namespace SellOutApp.Core.Services
{
    public static class SettingsWrapper
    {
        /// <summary>
        /// The pattern needs a word boundary at a point that is both start and end, so with default
        /// options it matches no input. Brands without a rule get this pattern, so validation
        /// against it always fails.
        /// </summary>
        private static string _unmatchableRegex => @"^\b$";

        private static ISettingsService _settingService;

        /// <summary>
        /// The service is resolved on first access, so ILocalFileService and IFileSystem must be
        /// registered in the MvvmCross container before any setting is read, unless
        /// SetCustomSettingsService has been called first.
        /// </summary>
        private static ISettingsService SettingsService => _settingService ?? (_settingService = new SettingsService(Mvx.IoCProvider.Resolve<ILocalFileService>(), Mvx.IoCProvider.Resolve<IFileSystem>(), "appConfiguration.json", false));

        /// <summary>
        /// Every later FetchValue read goes to the new service. Values already cached in
        /// ViewModelFeatures and the static override fields do not change.
        /// </summary>
        public static void SetCustomSettingsService(ISettingsService settingsService)
        {
            _settingService = settingsService;
        }

        /// <summary>
        /// A missing key leaves value null and returns default(T): null for strings and arrays,
        /// false for bool. For example, IsDev is false when "isDev" is absent. A stored value that
        /// cannot convert to T makes ToObject throw to the caller.
        /// </summary>
        private static T FetchValue<T>(string key)
        {
            JToken value;
            SettingsService.Properties.TryGetValue(key, out value);

            return value == null ? default(T) : value.ToObject<T>();
        }

        /// <summary>
        /// A missing key and any exception from Preferences, for example when the platform API is
        /// unavailable, both give an empty string.
        /// </summary>
        private static string GetPreferenceValue(string key)
        {
            try
            {
                if (Preferences.ContainsKey(key))
                    return Preferences.Get(key, string.Empty);
            }
            catch (Exception)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Exceptions are not caught here, so callers must handle them. SellerName does.
        /// </summary>
        private static void SetPreferenceValue(string key, string value)
        {
            Preferences.Set(key, value);
        }

        /// <summary>
        /// Override-or-config pattern, also used by the three Konnector URLs and
        /// BrandCodesAuthorized. A non-null assigned value wins over the file, and assigning null
        /// goes back to reading the file on each access.
        /// </summary>
        private static string launchBrandCode;
        public static string LaunchBrandCode
        {
            get
            {
                return launchBrandCode ?? FetchValue<string>("launch_brand_code");
            }
            set
            {
                launchBrandCode = value;
            }
        }

        private static string konnectorBaseUrl;
        public static string KonnectorBaseUrl
        {
            get
            {
                return konnectorBaseUrl ?? FetchValue<string>("konnector_base_url");
            }
            set
            {
                konnectorBaseUrl = value;
            }
        }

        private static string konnectorDevBaseUrl;
        public static string KonnectorDevBaseUrl
        {
            get
            {
                return konnectorDevBaseUrl ?? FetchValue<string>("konnector_dev_base_url");
            }
            set
            {
                konnectorDevBaseUrl = value;
            }
        }

        private static string konnectorQualBaseUrl;
        public static string KonnectorQualBaseUrl
        {
            get
            {
                return konnectorQualBaseUrl ?? FetchValue<string>("konnector_qual_base_url");
            }
            set
            {
                konnectorQualBaseUrl = value;
            }
        }

        /// <summary>
        /// These values have no override. They are read from the configuration on every access.
        /// </summary>
        public static string Version => FetchValue<string>("version");
        public static string BaseUrl => FetchValue<string>("base_url");
        public static bool IsDev => FetchValue<bool>("isDev");
        public static bool IsQual => FetchValue<bool>("isQual");

        public static string BackgroundColorSplashAndroid => FetchValue<string>("backgroundColorSplashAndroid");

        private static string[] brandCodesAuthorized;
        public static string[] BrandCodesAuthorized
        {
            get
            {
                return brandCodesAuthorized ?? FetchValue<string[]>("brand_codes_authorized");
            }
            set
            {
                brandCodesAuthorized = value;
            }
        }

        public static bool IsLocationRequired => FetchValue<bool>("is_location_required");

        /// <summary>
        /// Returns an empty string when the name is unset or preferences fail. The setter swallows
        /// every exception, so a failed write is lost without notice.
        /// </summary>
        public static string SellerName
        {
            get
            {
                try
                {
                    return GetPreferenceValue("sellerName");
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    SetPreferenceValue("sellerName", value);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Built once, on first read, by reflection over the executing assembly. Each type whose
        /// name ends in "ViewModel" and does not contain "Base" is keyed by its simple name to the
        /// configuration object stored under that name, or to null when the key is absent. The
        /// dictionary is cached, so swapping the settings service later does not refresh it. Two
        /// such types with the same simple name in different namespaces make ToDictionary throw.
        /// </summary>
        static IDictionary<string, JObject> _viewModelFeatures;
        public static IDictionary<string, JObject> ViewModelFeatures
        {
            get
            {
                return _viewModelFeatures ?? (_viewModelFeatures = Assembly
                .GetExecutingAssembly()
                .GetTypes()
                .Where(t => t.Name.EndsWith("ViewModel") && !t.Name.Contains("Base"))
                .ToDictionary(t => t.Name, t => FetchValue<JObject>(t.Name)));
            }
        }

        /// <summary>
        /// The code is re-evaluated on every access. Null or any code outside "001" to "007" gives
        /// Brand.Default.
        /// </summary>
        public static Brand Brand
        {
            get
            {
                switch (LaunchBrandCode)
                {
                    case "001":
                        return Brand.Omega;
                    case "002":
                        return Brand.Dralalin;
                    case "003":
                        return Brand.Dorvera;
                    case "004":
                        return Brand.Syrarex;
                    case "005":
                        return Brand.Evbelor;
                    case "006":
                        return Brand.Dortanor;
                    case "007":
                        return Brand.Hamilton;
                    default:
                        return Brand.Default;
                }
            }
        }

        /// <summary>
        /// While no override is set, a new array is built on every read, so changes made to a
        /// returned array are not kept.
        /// </summary>
        static ScanType[] scanTypes;
        public static ScanType[] ScanTypes
        {
            get
            {
                if (scanTypes != null)
                    return scanTypes;

                switch (Brand)
                {
                    case Brand.Omega:
                        return new [] { ScanType.Ocr, ScanType.QRCode };
                    case Brand.Dralalin:
                        return new[] { ScanType.QRCode };
                    case Brand.Dorvera:
                        return new[] { ScanType.QRCode };
                    case Brand.Hamilton:
                        return new[] { ScanType.QRCode };
                    default:
                        // Syrarex, Evbelor, Dortanor and Default all fall through to barcode
                        // scanning.
                        return new[] { ScanType.Barcode };

                }
            }
            set
            {
                scanTypes = value;
            }
        }

        /// <summary>
        /// Only Omega and Dorvera have a prefix. Every other brand gets an empty string.
        /// </summary>
        public static string BrandPrefix
        {
            get
            {
                switch (Brand)
                {
                    case Brand.Omega:
                        return "O";
                    case Brand.Dorvera:
                        return "L";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Must stay the exact inverse of BrandCodeForBrand and consistent with the switch in
        /// Brand; e.g. "003" maps to Dorvera and back to "003".
        /// </summary>
        public static Brand BrandForBrandCode(string brand)
        {
            switch (brand)
            {
                case "001":
                    return Brand.Omega;
                case "002":
                    return Brand.Dralalin;
                case "003":
                    return Brand.Dorvera;
                case "004":
                    return Brand.Syrarex;
                case "005":
                    return Brand.Evbelor;
                case "006":
                    return Brand.Dortanor;
                case "007":
                    return Brand.Hamilton;
                default:
                    return Brand.Default;
            }
        }

        /// <summary>
        /// Default and any other unlisted value map to an empty string, which BrandForBrandCode
        /// maps back to Default.
        /// </summary>
        public static string BrandCodeForBrand(Brand brand)
        {
            switch (brand)
            {
                case Brand.Omega:
                    return "001";
                case Brand.Dralalin:
                    return "002";
                case Brand.Dorvera:
                    return "003";
                case Brand.Syrarex:
                    return "004";
                case Brand.Evbelor:
                    return "005";
                case Brand.Dortanor:
                    return "006";
                case Brand.Hamilton:
                    return "007";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Input that matches no pattern yields Default, and this method then returns an empty
        /// string.
        /// </summary>
        public static string BrandCodeForEanOrReference(string eanOrReference)
        {
            return BrandCodeForBrand(BrandForEanOrReference(eanOrReference));
        }

        public static Brand BrandForEanOrReference(string eanOrReference)
        {
            // Null becomes an empty string because Regex.IsMatch throws on null input.
            eanOrReference = eanOrReference ?? "";
            // All EAN patterns are tried before any reference pattern, and the first match wins.
            // An input that matches one brand's EAN pattern and another brand's reference pattern
            // is therefore given the EAN brand.
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.OmegaWatchEan))
                return Brand.Omega;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.RadoWatchEan))
                return Brand.Dralalin;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.LonginesWatchEan))
                return Brand.Dorvera;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.TissotWatchEan))
                return Brand.Syrarex;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.CertinaWatchEan))
                return Brand.Evbelor;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.MidoWatchEan))
                return Brand.Dortanor;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.HamiltonWatchEan))
                return Brand.Hamilton;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.OmegaWatchReference))
                return Brand.Omega;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.RadoWatchReference))
                return Brand.Dralalin;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.LonginesWatchReference))
                return Brand.Dorvera;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.TissotWatchReference))
                return Brand.Syrarex;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.CertinaWatchReference))
                return Brand.Evbelor;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.MidoWatchReference))
                return Brand.Dortanor;
            if (System.Text.RegularExpressions.Regex.IsMatch(eanOrReference, BrandRegex.HamiltonWatchReference))
                return Brand.Hamilton;

            return Brand.Default;
        }

        /// <summary>
        /// Returns the reference pattern for the current launch brand. Default gets the unmatchable
        /// pattern, so no reference validates.
        /// </summary>
        public static string RegexRef
        {
            get
            {

                switch (Brand)
                {
                    case Brand.Omega:
                        return BrandRegex.OmegaWatchReference;
                    case Brand.Dralalin:
                        return BrandRegex.RadoWatchReference;
                    case Brand.Dorvera:
                        return BrandRegex.LonginesWatchReference;
                    case Brand.Syrarex:
                        return BrandRegex.TissotWatchReference;
                    case Brand.Evbelor:
                        return BrandRegex.CertinaWatchReference;
                    case Brand.Dortanor:
                        return BrandRegex.MidoWatchReference;
                    case Brand.Hamilton:
                        return BrandRegex.HamiltonWatchReference;
                    default:
                        return _unmatchableRegex;
                }
            }
        }

        public static string RegexEan
        {
            get
            {
                switch (Brand)
                {
                    case Brand.Omega:
                        return BrandRegex.OmegaWatchEan;
                    case Brand.Dralalin:
                        return BrandRegex.RadoWatchEan;
                    case Brand.Dorvera:
                        return BrandRegex.LonginesWatchEan;
                    case Brand.Syrarex:
                        return BrandRegex.TissotWatchEan;
                    case Brand.Evbelor:
                        return BrandRegex.CertinaWatchEan;
                    case Brand.Dortanor:
                        return BrandRegex.MidoWatchEan;
                    case Brand.Hamilton:
                        return BrandRegex.HamiltonWatchEan;
                    default:
                        return _unmatchableRegex;
                }
            }
        }

        public static string RegexWatchNumber
        {
            get
            {

                switch (Brand)
                {
                    case Brand.Omega:
                        return BrandRegex.OmegaWatchNumber;
                    case Brand.Dralalin:
                        return BrandRegex.RadoWatchNumber;
                    case Brand.Dorvera:
                        return BrandRegex.LonginesWatchNumber;
                    case Brand.Syrarex:
                        return BrandRegex.TissotWatchNumber;
                    case Brand.Evbelor:
                        return BrandRegex.CertinaWatchNumber;
                    case Brand.Dortanor:
                        return BrandRegex.MidoWatchNumber;
                    case Brand.Hamilton:
                        return BrandRegex.HamiltonWatchNumber;
                    default:
                        return _unmatchableRegex;
                }
            }
        }

        /// <summary>
        /// Only Syrarex, Evbelor and Dortanor have an older watch-number pattern. Every other brand
        /// gets the unmatchable one.
        /// </summary>
        public static string RegexWatchNumberOld
        {
            get
            {

                switch (Brand)
                {
                    case Brand.Syrarex:
                        return BrandRegex.TissotWatchNumberOld;
                    case Brand.Evbelor:
                        return BrandRegex.CertinaWatchNumberOld;
                    case Brand.Dortanor:
                        return BrandRegex.MidoWatchNumberOld;
                    default:
                        return _unmatchableRegex;
                }
            }
        }

        /// <summary>
        /// Syrarex, Evbelor and Dortanor share the same TissotRfid pattern. Dorvera has its own,
        /// and the rest cannot match.
        /// </summary>
        public static string RegexWatchCardId
        {
            get
            {
                switch (Brand)
                {
                    case Brand.Dorvera:
                        return BrandRegex.LonginesWatchCardId;
                    case Brand.Syrarex:
                    case Brand.Evbelor:
                    case Brand.Dortanor:
                        return BrandRegex.TissotRfid;
                    default:
                        return _unmatchableRegex;


                }
            }
        }

        public static int ConsecutiveScansThreshold
        {
            get
            {
                // Worked example: under Omega the default scan types are Ocr and QRCode, so the
                // result is 3. Under Dralalin only QRCode is used, so the result is 1. An override
                // set through ScanTypes changes the result too.
                return ScanTypes.Contains(ScanType.Ocr) ? 3 : 1;
            }
        }

        public static DateTime MinSelloutDateTime
        {
            get
            {
                // The limit is computed from the current time on every read. AddMonths(-1) keeps
                // the day of the month and clamps it to the end of a shorter month, so a read on
                // the 31st can land on the 28th, 29th or 30th.
                switch (Brand)
                {
                    case Brand.Omega:
                        return DateTime.Now.AddMonths(-1);
                    case Brand.Dorvera:
                    case Brand.Syrarex:
                    case Brand.Evbelor:
                    case Brand.Dortanor:
                        return DateTime.Now.AddDays(-7);
                    default:
                        return DateTime.Now.AddDays(-1);
                }
            }
        }

        /// <summary>
        /// Brands with a rule anchor on the given date (now when null), and Dorvera allows 30 days
        /// past it. Other brands ignore the argument and return the current time.
        /// </summary>
        public static DateTime MaxWarrantyDateTime(DateTime? date = null)
        {
            var referenceDate = date ?? DateTime.Now;
            switch (Brand)
            {
                case Brand.Omega:
                case Brand.Syrarex:
                case Brand.Evbelor:
                case Brand.Dortanor:
                    return referenceDate;
                case Brand.Dorvera:
                    // Example: a date ten days in the past gives a limit twenty days from now.
                    return referenceDate.AddDays(30);
                default:
                    return DateTime.Now;
            }
        }

        /// <summary>
        /// Static initializers run once, when the class is first used, so these two values stay at
        /// that moment for the life of the process. MinSelloutDateTime, by contrast, is recomputed
        /// on each read.
        /// </summary>
        public static DateTime MaxSelloutDateTime { get; } = DateTime.Now;
        public static DateTime MinWarrantyDateTime { get; } = DateTime.Now;
    }
}
