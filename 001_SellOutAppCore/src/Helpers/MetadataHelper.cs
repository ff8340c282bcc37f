using System;
using System.Collections.Generic;
using System.Linq;

namespace SellOutApp.Core.Helpers
{
    /// <summary>
    /// Values recorded with a sale as metadata, and their translated names.
    /// </summary>
    public static class MetadataHelper
    {
        /// <summary>
        /// Where the buyer comes from; stored by name in a sale's metadata.
        /// </summary>
        public enum ClientNationality
        {
            Local,
            Foreign
        }

        /// <summary>
        /// The translated names of T's values, in enum order; the key of value V is
        /// "&lt;EnumName&gt;V", e.g. "ClientNationalityLocal".
        /// </summary>
        public static List<string> GetAllValues<T>() where T : Enum
        {
            return Enum.GetNames(typeof(T))
                .Select(name => Utils.Translate(typeof(T).Name + name))
                .ToList();
        }

        /// <summary>
        /// The ClientNationality value name whose translation is the given text, or null.
        /// </summary>
        public static string ReverseTranslate(string text)
        {
            return Enum.GetNames(typeof(ClientNationality))
                .FirstOrDefault(name => Utils.Translate(nameof(ClientNationality) + name) == text);
        }
    }
}
