using System;
using System.Text.RegularExpressions;
using System.Web;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;

namespace SellOutApp.Core.Helpers
{
    /// <summary>
    /// Reads the codes printed on a watch and on its warranty card.
    /// <para>
    /// A watch's datamatrix is a GS1 element string, optionally starting with the symbology
    /// identifier "]d2": AI 01 followed by a GTIN-14 (EAN is its last 13 digits when it starts
    /// with 0, UPC its last 12 when it starts with 00), AI 21 followed by the serial number, AI 240
    /// followed by the reference with its brand letter (e.g. "O12345678901234"). AI 21 and AI 240
    /// are of variable length and end with the GS character (\u001D) or at the end of the text.
    /// Any of the three may be missing, but at least one must be there.
    /// </para>
    /// <para>
    /// A warranty card's QR code is a URL "https://&lt;Domain&gt;/&lt;Route&gt;?p=&lt;P&gt;&amp;code=&lt;Code&gt;",
    /// Code being the card id. Where the card also carries its watch (the brand without online
    /// card validation, Omega), P holds that watch's GS1 element string (URL-encoded), and
    /// FetchDatamatrixInfoData, given the whole URL, reads the datamatrix from P.
    /// </para>
    /// <para>
    /// brandCode: a GTIN (its EAN) or a reference found must belong to that brand
    /// (SettingsWrapper.BrandCodeForEanOrReference); a null or empty code checks nothing.
    /// Unreadable input, or input of another brand, throws ArgumentException.
    /// </para>
    /// </summary>
    public static class ScannedValueHelper
    {
        const char GroupSeparator = '\u001D';
        const string SymbologyIdentifier = "]d2";

        /// <summary>
        /// Reads a warranty card QR code (see the class comment).
        /// </summary>
        public static QRCode FetchCardInfoData(string value, string brandCode)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("Empty QR code", nameof(value));

            var text = value.Trim();
            if (!Uri.TryCreate(text, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp))
                throw new ArgumentException("The QR code is not a warranty card address", nameof(value));

            var query = HttpUtility.ParseQueryString(uri.Query);
            var code = query["code"];
            if (string.IsNullOrWhiteSpace(code))
                throw new ArgumentException("The QR code carries no card id", nameof(value));

            var qrCode = new QRCode
            {
                Value = text,
                Domain = uri.Host,
                Route = uri.AbsolutePath.Trim('/'),
                P = query["p"],
                Code = code.Trim(),
            };

            // A watch carried by the card must be readable and of the brand.
            if (!string.IsNullOrEmpty(qrCode.P))
                ReadElementString(qrCode.P, brandCode);

            return qrCode;
        }

        /// <summary>
        /// Reads a watch datamatrix, given as its GS1 element string or as a warranty card URL
        /// whose P holds it (see the class comment).
        /// </summary>
        public static Datamatrix FetchDatamatrixInfoData(string value, string brandCode)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException("Empty datamatrix", nameof(value));

            var text = value.Trim();
            if (text.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || text.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                var p = FetchCardInfoData(text, brandCode).P;
                if (string.IsNullOrEmpty(p))
                    throw new ArgumentException("The warranty card carries no watch", nameof(value));
                text = p;
            }

            return ReadElementString(text, brandCode);
        }

        static Datamatrix ReadElementString(string text, string brandCode)
        {
            if (text.StartsWith(SymbologyIdentifier))
                text = text.Substring(SymbologyIdentifier.Length);
            text = text.Trim(GroupSeparator, ' ', '\r', '\n');

            var datamatrix = new Datamatrix();
            var position = 0;
            while (position < text.Length)
            {
                if (string.CompareOrdinal(text, position, "01", 0, 2) == 0)
                {
                    var gtin = Fixed(text, position + 2, 14);
                    if (!Regex.IsMatch(gtin, @"^\d{14}$"))
                        throw new ArgumentException("Invalid GTIN in datamatrix");
                    if (gtin.StartsWith("0"))
                        datamatrix.EAN = gtin.Substring(1);
                    if (gtin.StartsWith("00"))
                        datamatrix.UPC = gtin.Substring(2);
                    position += 16;
                }
                else if (string.CompareOrdinal(text, position, "21", 0, 2) == 0)
                {
                    datamatrix.SerialNumber = Variable(text, position + 2, 20, out position);
                }
                else if (string.CompareOrdinal(text, position, "240", 0, 3) == 0)
                {
                    datamatrix.Reference = Variable(text, position + 3, 30, out position);
                }
                else
                {
                    throw new ArgumentException("Unknown application identifier in datamatrix");
                }

                // A GS may also follow a fixed-length field.
                if (position < text.Length && text[position] == GroupSeparator)
                    position++;
            }

            if (datamatrix.EAN == null && datamatrix.SerialNumber == null && datamatrix.Reference == null)
                throw new ArgumentException("The datamatrix carries no watch data");

            if (!string.IsNullOrEmpty(brandCode))
            {
                if (datamatrix.EAN != null && SettingsWrapper.BrandCodeForEanOrReference(datamatrix.EAN) != brandCode)
                    throw new ArgumentException("The datamatrix EAN is not of brand " + brandCode);
                if (datamatrix.Reference != null && SettingsWrapper.BrandCodeForEanOrReference(datamatrix.Reference) != brandCode)
                    throw new ArgumentException("The datamatrix reference is not of brand " + brandCode);
            }

            return datamatrix;
        }

        static string Fixed(string text, int start, int length)
        {
            if (start + length > text.Length)
                throw new ArgumentException("Datamatrix field too short");
            return text.Substring(start, length);
        }

        static string Variable(string text, int start, int maxLength, out int end)
        {
            end = text.IndexOf(GroupSeparator, start);
            if (end < 0)
                end = text.Length;
            var field = text.Substring(start, end - start);
            if (field.Length == 0 || field.Length > maxLength)
                throw new ArgumentException("Invalid datamatrix field length");
            return field;
        }
    }
}
