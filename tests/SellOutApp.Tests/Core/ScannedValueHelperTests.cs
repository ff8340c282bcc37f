using SellOutApp.Core.Helpers;
using Xunit;

namespace SellOutApp.Tests.Core
{
    /// <summary>ScannedValueHelper: a watch's GS1 datamatrix and a warranty card's QR URL (DESIGN.md's formats).</summary>
    public class ScannedValueHelperTests
    {
        const string GS = "\u001D";

        [Theory]
        // GTIN starting with 0: EAN is its last 13 digits; variable fields end with GS or the text.
        [InlineData("0107612356742478" + "2158324761" + GS + "240L37424766", "003", "7612356742478", null, "58324761", "L37424766")]
        // Symbology identifier, fields in another order, a GS after the fixed GTIN.
        [InlineData("]d2" + "240R32103140" + GS + "0107612819031408" + GS + "21103845721", "002", "7612819031408", null, "103845721", "R32103140")]
        // GTIN starting with 00: UPC is its last 12 digits too.
        [InlineData("0100123456789012", "", "0123456789012", "123456789012", null, null)]
        // A serial alone; no brand given checks nothing.
        [InlineData("21A1234567", null, null, null, "A1234567", null)]
        public void ReadsTheGs1Fields(string text, string brandCode, string ean, string upc, string serial, string reference)
        {
            var datamatrix = ScannedValueHelper.FetchDatamatrixInfoData(text, brandCode);

            Assert.Equal(ean, datamatrix.EAN);
            Assert.Equal(upc, datamatrix.UPC);
            Assert.Equal(serial, datamatrix.SerialNumber);
            Assert.Equal(reference, datamatrix.Reference);
        }

        [Fact]
        public void ReadsTheCardUrl()
        {
            var qr = ScannedValueHelper.FetchCardInfoData("https://warranty.example.com/card/activate?code=LGC593018274", "003");

            Assert.Equal("LGC593018274", qr.Code);
            Assert.Equal("warranty.example.com", qr.Domain);
            Assert.Equal("card/activate", qr.Route);
            Assert.Null(qr.P);
        }

        [Fact]
        public void ReadsTheWatchCarriedByTheCard()
        {
            var url = "https://warranty.example.com/card?p=0107612586012341" + "2184512367%1D" + "240O21030422001001&code=OMC123456789";

            var qr = ScannedValueHelper.FetchCardInfoData(url, "001");
            var datamatrix = ScannedValueHelper.FetchDatamatrixInfoData(url, "001");

            Assert.Equal("OMC123456789", qr.Code);
            Assert.Equal("7612586012341", datamatrix.EAN);
            Assert.Equal("84512367", datamatrix.SerialNumber);
            Assert.Equal("O21030422001001", datamatrix.Reference);
        }

        [Theory]
        [InlineData("")]
        [InlineData("LGC593018274")]                                   // not a URL
        [InlineData("ftp://warranty.example.com/card?code=LGC593018274")]
        [InlineData("https://warranty.example.com/card?p=x")]          // no card id
        [InlineData("https://warranty.example.com/card?p=99123&code=OMC1")] // the watch it carries is unreadable
        [InlineData("https://warranty.example.com/card?p=0107612819031408&code=OMC1")] // the watch is of brand 002
        public void RejectsAnUnreadableCard(string text)
        {
            Assert.Throws<ArgumentException>(() => ScannedValueHelper.FetchCardInfoData(text, "001"));
        }

        [Theory]
        [InlineData(" ")]
        [InlineData("]d2")]                                            // no field
        [InlineData("01761235674247")]                                 // GTIN too short
        [InlineData("010761235674247A")]                               // GTIN not digits
        [InlineData("99ABC")]                                          // unknown application identifier
        [InlineData("21" + GS + "240L37424766")]                       // empty serial
        [InlineData("240L37424766")]                                   // reference of another brand
        [InlineData("0107612356742478")]                               // EAN of another brand
        [InlineData("https://warranty.example.com/card?code=OMC1")]   // a card carrying no watch
        public void RejectsAnUnreadableDatamatrix(string text)
        {
            Assert.Throws<ArgumentException>(() => ScannedValueHelper.FetchDatamatrixInfoData(text, "001"));
        }
    }
}
