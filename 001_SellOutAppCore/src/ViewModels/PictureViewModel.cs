/*
 * Takes the bytes of a captured picture and copies the values already gathered in shopUserData
 * into the scan results: the watch reference and serial number from the datamatrix, the card code
 * from the QR code and the pairing flag. It then hands off to the base class's ScanComplete. An
 * empty capture ends the call without changing any result.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.ViewModels.Parameters;
using Tesseract;

namespace SellOutApp.Core.ViewModels
{
    public class PictureViewModel : ScanViewModel
    {
        public string TitleText => Utils.Translate("Scan.PictureTitle");

        public string DescriptionText => Utils.Translate("Scan.PicturePrompt");

        public string CancelText => Utils.Translate("Global.Cancel");

        private IMvxAsyncCommand<byte[]> goToConfirmView;

        public PictureViewModel(IMvxNavigationService navigationService, ITesseractApi tesseractApi) : base(navigationService, tesseractApi)
        {
        }

        /// <summary>
        /// Built on first use and kept in the field, so every later read returns the same command.
        /// </summary>
        public IMvxAsyncCommand<byte[]> GoToConfirmView => goToConfirmView ?? (goToConfirmView = new MvxAsyncCommand<byte[]>(NavigateToConfirmViewAsync));

        private async Task NavigateToConfirmViewAsync(byte[] data)
        {
            // An empty byte array ends the call, so results stay as they were and ScanComplete is
            // not called.
            if (data.Length == 0)
            {
                return;
            }

            // Drops the first character of the reference; a missing or empty reference gives null,
            // which becomes an empty string below.
            WatchRefResult = string.IsNullOrEmpty(shopUserData.Datamatrix?.Reference) ? null : shopUserData.Datamatrix.Reference.Remove(0, 1);
            WatchNumberResult = shopUserData.Datamatrix?.SerialNumber;
            LastScannedImage = data;
            WarrantyCardNumber = shopUserData.QRCode?.Code;
            IsAlreadyPaired = shopUserData.IsAlreadyPaired;

            // A missing datamatrix or QR code leaves these results null, so they are set to empty
            // strings before ScanComplete runs.
            if (WatchRefResult == null)
            {
                WatchRefResult = string.Empty;
            }

            if (WatchNumberResult == null)
            {
                WatchNumberResult = string.Empty;
            }

            if (WarrantyCardNumber == null)
            {
                WarrantyCardNumber = string.Empty;
            }

            await ScanComplete();
        }
    }
}
