/*
 * Android implementation of the scanner initialiser, whose call performs no work.
 */
using SellOutApp.Core.Services.Interfaces.Barcode;

namespace SellOutApp.Droid.Services.Barcode
{
    public class AndroidBarcodeScannerInitialiserService : IBarcodeScannerInitialiserService
    {
        public void InitialiseBarcodeScanner()
        {
        }
    }
}
