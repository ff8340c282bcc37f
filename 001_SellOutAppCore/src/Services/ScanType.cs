namespace SellOutApp.Core.Services
{
    /// <summary>
    /// How a watch is scanned: by reading its printed reference and serial (Ocr, ScanViewModel),
    /// its warranty card QR code and datamatrix (QRCode, QRCodeScanViewModel), or its barcodes
    /// (Barcode, BarcodeScanViewModel).
    /// </summary>
    public enum ScanType
    {
        Ocr,
        QRCode,
        Barcode
    }
}
