/*
 * Carries one barcode read, its text and its ZXing format, to ValueRead subscribers. Both are set
 * once in the constructor.
 */
using System;
using ZXing;

namespace SellOutApp.Core.Services.Barcode
{
    public class BarcodeEventArgs : EventArgs
    {
        public string TextValue { get; private set; }

        public BarcodeFormat BarcodeFormat { get; private set; }

        public BarcodeEventArgs(string valueRead, BarcodeFormat barcodeFormat)
        {
            this.TextValue = valueRead;
            this.BarcodeFormat = barcodeFormat;
        }
    }
}
