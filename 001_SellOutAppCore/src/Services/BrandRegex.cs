/*
 * Supplies, per watch brand, regular-expression pattern strings for reference numbers, EAN
 * barcodes, watch numbers and some card or RFID identifiers. Each getter returns a constant
 * pattern anchored with ^ and $, so a match must cover the whole input rather than a substring.
 * The class holds no state and does no matching itself.
 */
namespace SellOutApp.Core.Services
{
    /// <summary>
    /// Watch brand regular expression validation
    /// </summary>
    public static class BrandRegex
    {
        public static string OmegaWatchReference
        {
            get
            {
                // Only a capital O is accepted, unlike the other brands' references, which allow
                // either case; it is followed by exactly 14 digits, so a valid value is 15
                // characters long.
                return @"^O\d{14}$";
            }
        }

        public static string OmegaWatchEan
        {
            get
            {
                // Each brand's EAN pattern is a fixed digit prefix plus enough digits to reach 13
                // in all: here 7 prefix digits plus 6.
                return @"^7612586\d{6}$";
            }
        }

        public static string OmegaWatchNumber
        {
            get
            {
                // One optional ASCII letter and then 6 to 8 digits, so lengths 6 to 9 pass; a
                // letter followed by 5 digits fails.
                return @"^[a-zA-Z]?\d{6,8}$";
            }
        }

        public static string RadoWatchReference
        {
            get
            {
                return @"^[rR]\d{8}$";
            }
        }

        public static string RadoWatchEan
        {
            get
            {
                // An eight-digit prefix plus five digits, still 13 digits in total.
                return @"^76128190\d{5}$";
            }
        }

        public static string RadoWatchNumber
        {
            get
            {
                // Any non-empty run of digits of any length; the empty string fails because +
                // needs at least one digit.
                return @"^\d+$";
            }
        }

        public static string LonginesWatchReference
        {
            get
            {
                // L or l, seven digits, then one final letter or digit, for 9 characters; {1} is
                // the same as no quantifier.
                return @"^[lL]\d{7}[a-zA-Z\d]{1}$";
            }
        }

        public static string LonginesWatchEan
        {
            get
            {
                return @"^7612356\d{6}$";
            }
        }

        public static string LonginesWatchNumber
        {
            get
            {
                // Exactly 8 or exactly 10 digits; 9 digits fails.
                return @"^(?:\d{8}|\d{10})$";
            }
        }

        public static string LonginesWatchCardId
        {
            get
            {
                // Twelve ASCII letters or digits, the same pattern TissotRfid returns.
                return @"^[a-zA-Z\d]{12}$";
            }
        }

        public static string TissotWatchReference
        {
            get
            {
                // T or t followed by either 8 or 13 digits, so 9 or 14 characters.
                return @"^[tT](?:\d{8}|\d{13})$";
            }
        }

        public static string TissotWatchEan
        {
            get
            {
                return @"^7611608\d{6}$";
            }
        }

        public static string TissotWatchNumber
        {
            get
            {
                return @"^[a-zA-Z\d]{9}$";
            }
        }

        public static string TissotWatchNumberOld
        {
            get
            {
                // Eleven alphanumerics against nine for TissotWatchNumber; because the lengths
                // differ, no value matches both patterns.
                return @"^[a-zA-Z\d]{11}$";
            }
        }

        public static string TissotRfid
        {
            get
            {
                return @"^[a-zA-Z\d]{12}$";
            }
        }

        public static string CertinaWatchReference
        {
            get
            {
                // C or c followed by 11 or 13 digits; 12 digits fails.
                return @"^[cC](?:\d{11}|\d{13})$";
            }
        }

        public static string CertinaWatchEan
        {
            get
            {
                return @"^7612307\d{6}$";
            }
        }

        public static string CertinaWatchNumber
        {
            get
            {
                // Certina and Mido watch numbers reuse the Tissot properties, so editing
                // TissotWatchNumber or TissotWatchNumberOld changes them too.
                return TissotWatchNumber;
            }
        }

        public static string CertinaWatchNumberOld
        {
            get
            {
                return TissotWatchNumberOld;
            }
        }
        public static string MidoWatchReference
        {
            get
            {
                // M or m followed by 8, 9, 11 or 13 digits; 10 or 12 digits fail.
                return @"^[mM](?:\d{8}|\d{9}|\d{11}|\d{13})$";
            }
        }

        public static string MidoWatchEan
        {
            get
            {
                return @"^7612330\d{6}$";
            }
        }

        public static string MidoWatchNumber
        {
            get
            {
                return TissotWatchNumber;
            }
        }

        public static string MidoWatchNumberOld
        {
            get
            {
                return TissotWatchNumberOld;
            }
        }

        public static string HamiltonWatchReference
        {
            get
            {
                return @"^[hH]\d{8}$";
            }
        }

        public static string HamiltonWatchEan
        {
            get
            {
                // Five alternative eight-digit prefixes, each followed by five digits, for 13
                // digits in total.
                return @"^(?:76401138|76401670|76304588|76401277|76132841)\d{5}$";
            }
        }

        public static string HamiltonWatchNumber
        {
            get
            {
                // The same nine-alphanumeric text as TissotWatchNumber but written out, so it does
                // not follow changes to that property.
                return @"^[a-zA-Z\d]{9}$";
            }
        }
    }
}
