using System;
using System.Collections.Generic;
using ZXing;

namespace SellOutApp.Core.Services.Interfaces.Barcode
{
    public interface IBarcodeScannerService
    {
        /// <summary>
        /// return true if scanner is scanning, false if not
        /// </summary>
        bool IsScanning { get; }

        /// <summary>
        /// Call before scanning.
        /// </summary>
        void Initialise();

        /// <summary>
        /// Trigger when a value is scanned
        /// </summary>
        event EventHandler ValueRead;

        /// <summary>
        /// send a barcode to scanner
        /// </summary>
        void PerformValueRead(string input, BarcodeFormat format);

        /// <summary>
        /// set focus to barcode scanner object. 
        /// </summary>
        void Focus();

        /// <summary>
        /// Keeps reading until StopScanning; only the given formats are decoded.
        /// </summary>
        void ScanContinuously(IEnumerable<BarcodeFormat> formats);

        void StopScanning();
    }
}
