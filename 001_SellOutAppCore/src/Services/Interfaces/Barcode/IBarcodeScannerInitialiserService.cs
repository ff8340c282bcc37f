/*
 * Declares one parameterless call that sets up a barcode scanner, leaving the how to each
 * implementation.
 */
namespace SellOutApp.Core.Services.Interfaces.Barcode
{
    public interface IBarcodeScannerInitialiserService
    {
        void InitialiseBarcodeScanner();
    }
}
