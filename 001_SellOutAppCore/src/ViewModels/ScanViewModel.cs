/*
 * Drives the camera scan screen, turning photos of a warranty card into a reference number and a
 * watch number. Image bytes come in through IntepretImageCommand and are run through Tesseract
 * OCR. The recognised text must split into exactly two lines, the reference on the first and the
 * watch number on the second. Each line is matched with a pattern and checked against the brand
 * settings, and once a value is accepted its result property and found flag are set.
 * NavigateCommand (ScanComplete) or SkipScanCommand then builds ConfirmData from these results and
 * the shop data given to Prepare, which must run before either of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DoLess.Commands;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Model;
using SellOutApp.Core.Services;
using SellOutApp.Core.ViewModels.Base;
using SellOutApp.Core.ViewModels.Parameters;
using Tesseract;

namespace SellOutApp.Core.ViewModels
{
    public class ScanViewModel : BaseApplicationMvxViewModel<ScanNavigationParameter>
    {
        /// <summary>
        /// Exactly 14 digits at the end of the trimmed line. The match is unanchored at the start,
        /// so a 16-digit line yields its last 14 digits: the attempts at index 0 and 1 fail on $,
        /// and the attempt at index 2 succeeds.
        /// </summary>
        private static readonly string regexRefNumber = @"[\d]{14}$";
        /// <summary>
        /// An optional capital letter and 6 to 8 digits ending the line. For a 9-digit line, the
        /// attempt at index 0 fails for every digit count, so the last 8 digits are taken from
        /// index 1.
        /// </summary>
        private static readonly string regexWatchNumber = @"[A-Z]?[\d]{6,8}$";

        /// <summary>
        /// Taken once in the constructor and never reset, so the scan time reported by ScanComplete
        /// also counts earlier appearances of this view model.
        /// </summary>
        private readonly DateTime startTime;
        private readonly ITesseractApi tesseractApi;

        private IMvxAsyncCommand<byte[]> intepretImageCommand;
        private IMvxAsyncCommand startTimingForScanSkipCommand;

        /// <summary>
        /// Set in Prepare. IsAlreadyPaired, ScanComplete and ExecuteSkipScanCommand all dereference
        /// it.
        /// </summary>
        protected ShopUserData shopUserData;

        private string watchNumberResult = string.Empty;
        private string watchRefResult = string.Empty;
        private string warrantyCardNumber = string.Empty;
        /// <summary>
        /// Holds the scanned value without the brand prefix. It survives ViewAppearing, but because
        /// the counter is reset to 0 there, a repeat of the same value afterwards still counts as
        /// 1.
        /// </summary>
        private string lastRefScan;
        private string lastWatchNumberScan;

        private bool watchNumberResultFound;
        private bool watchRefResultFound;
        private bool isSkipScanButtonVisible;

        private IMvxAsyncCommand goToHomeCommand;
        private IMvxAsyncCommand skipScanCommand;

        /// <summary>
        /// NavigateCommand is built here, so it exists before Prepare has supplied shopUserData.
        /// </summary>
        public ScanViewModel(IMvxNavigationService navigationService, ITesseractApi tesseractApi) : base(navigationService)
        {
            NavigateCommand = Command.CreateFromTask(ScanComplete);
            this.tesseractApi = tesseractApi;

            this.startTime = DateTime.Now;
        }

        protected int RefConsecutiveScans { get; set; }

        protected int WatchNumberConsecutiveScans { get; set; }

        /// <summary>
        /// Assigned from outside; ReadImage does not set it. It is forwarded unchanged as
        /// LastImageBytes on both the scan and skip paths.
        /// </summary>
        public byte[] LastScannedImage { get; set; }

        public bool IsTakingPicture { get; set; }

        public bool TesseractInitialised => tesseractApi.Initialized;

        public bool WatchRefResultFound
        {
            get => watchRefResultFound;
            set => SetProperty(ref watchRefResultFound, value);
        }

        public string WatchRefResult
        {
            get => watchRefResult;
            set => SetProperty(ref watchRefResult, value);
        }

        public bool WatchNumberResultFound
        {
            get => watchNumberResultFound;
            set => SetProperty(ref watchNumberResultFound, value);
        }

        public string WatchNumberResult
        {
            get => watchNumberResult;
            set => SetProperty(ref watchNumberResult, value);
        }

        /// <summary>
        /// Inverted view of isSkipScanButtonVisible: assigning true stores false, and bindings are
        /// notified through the stored field.
        /// </summary>
        public bool IsSkipScanButtonHidden
        {
            get => !isSkipScanButtonVisible;
            set => SetProperty(ref isSkipScanButtonVisible, !value);
        }

        public string WarrantyCardNumber
        {
            get => warrantyCardNumber;
            set => SetProperty(ref warrantyCardNumber, value);
        }

        /// <summary>
        /// Property to get if this sell out is already paired with a nacional referential
        /// </summary>
        public bool IsAlreadyPaired
        {
            // Reads and writes straight through to the shared ShopUserData object, so a change
            // here is seen by anything else holding that object.
            get => shopUserData.IsAlreadyPaired;
            set => shopUserData.IsAlreadyPaired = value;
        }

        public IMvxAsyncCommand<byte[]> IntepretImageCommand =>
           intepretImageCommand ?? (intepretImageCommand = new MvxAsyncCommand<byte[]>(ReadImage));

        private IMvxAsyncCommand StartTimingForScanSkipCommand =>
           startTimingForScanSkipCommand ?? (startTimingForScanSkipCommand = new MvxAsyncCommand(StartTimingForScanSkip));

        public ICommand NavigateCommand { get; set; }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Results and their read counts are cleared on every appearance, so returning to this
            // screen requires a fresh scan before confirming.
            WatchRefResult = string.Empty;
            WatchNumberResult = string.Empty;
            WatchNumberResultFound = false;
            WatchRefResultFound = false;
            RefConsecutiveScans = 0;
            WatchNumberConsecutiveScans = 0;

            // The button is hidden first and the timer restarted, so the skip option returns 5
            // seconds after each appearance.
            IsSkipScanButtonHidden = true;

            StartTimingForScanSkipCommand?.Execute();
        }

        public override void Prepare(ScanNavigationParameter parameter)
        {
            base.Prepare();

            shopUserData = parameter.ShopUserData;
        }

        private async Task StartTimingForScanSkip()
        {
            // Nothing cancels this delay, so the button is revealed even if a scan succeeds within
            // the 5 seconds.
            await Task.Delay(5000);

            IsSkipScanButtonHidden = false;
        }

        /// <summary>
        /// Accepts a reference read only if its brand code is authorized. The brand prefix is added
        /// just for the brand-code lookup; the streak comparison and the stored result use the raw
        /// string.
        /// </summary>
        protected void AddScannedRefValue(string scannedString)
        {
            if (!string.IsNullOrWhiteSpace(scannedString))
            {
                var scannedRefValue = scannedString;
                // If is necessary check, if it does`t starts with it, include the prefix.
                if (SettingsWrapper.BrandPrefix.Length > 0 && !scannedString.StartsWith(SettingsWrapper.BrandPrefix))
                {
                    scannedRefValue = SettingsWrapper.BrandPrefix + scannedString;
                }

                var returnBrandCodeForEanOrReference = SettingsWrapper.BrandCodeForEanOrReference(scannedRefValue);

                if (SettingsWrapper
                           .BrandCodesAuthorized
                           .Contains(returnBrandCodeForEanOrReference))
                {
                    if (lastRefScan == scannedString)
                    {
                        RefConsecutiveScans++;
                    }
                    else
                    {
                        lastRefScan = scannedString;
                        RefConsecutiveScans = 1;
                    }
                }
            }

            // The threshold here is 1, so the first authorized read is accepted. RecogniseBoth
            // then stops calling this method until ViewAppearing clears WatchRefResultFound.
            if (RefConsecutiveScans >= 1)
            {

                WatchRefResult = scannedString;
                WatchRefResultFound = true;
            }
        }

        protected void AddScannedNumberValue(string value)
        {
            // A read that is blank or fails the pattern leaves the counter untouched. Rejected
            // frames between two identical good reads therefore do not break the streak.
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Every brand must match the current watch-number pattern; Syrarex alone may also
                // match the old format.
                if (Regex.IsMatch(value, SettingsWrapper.RegexWatchNumber) ||
                    (SettingsWrapper.Brand == Brand.Syrarex &&
                    Regex.IsMatch(value, SettingsWrapper.RegexWatchNumberOld)))
                {
                    if (lastWatchNumberScan == value)
                    {
                        WatchNumberConsecutiveScans++;
                    }
                    else
                    {
                        lastWatchNumberScan = value;
                        WatchNumberConsecutiveScans = 1;
                    }
                }
            }

            // Uses the configured threshold. With a threshold of 3, the reads A1234567, A1234567,
            // B7654321 give counts 1, 2 and then 1 again, so three equal valid reads are needed
            // without a different valid value in between.
            if (WatchNumberConsecutiveScans >= SettingsWrapper.ConsecutiveScansThreshold)
            {
                WatchNumberResult = value;
                WatchNumberResultFound = true;
            }
        }

        /// <summary>
        /// Times the whole recognition of one frame and writes the elapsed milliseconds to the
        /// trace output, even if recognition throws.
        /// </summary>
        private async Task ReadImage(byte[] imageData)
        {
            #region Place to log with Insights

            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                #endregion

                #region Recognize all

                await RecogniseBoth(imageData);

                #endregion
            }
            finally
            {
                #region Place to log with Insights

                methodTimerStopwatch.Stop();
                Trace.WriteLine($"ScanViewModel.ReadImage {methodTimerStopwatch.ElapsedMilliseconds}ms");

                #endregion
            }
        }

        #region OCR

        private async Task RecogniseBoth(byte[] fullImageByteArray)
        {
            #region Place to log with Insights

            var methodTimerStopwatch = Stopwatch.StartNew();
            try
            {
                #endregion

                // The image must be set and awaited before Text is read, because Text holds the
                // result for the image most recently set.
                await tesseractApi.SetImage(fullImageByteArray);

                var result = tesseractApi.Text?.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Any other line count, including a null Text, makes the frame be skipped
                // silently. A value already found is not analysed again, so it stays fixed until
                // ViewAppearing resets it.
                if (result?.Length == 2)
                {
                    if (!WatchRefResultFound)
                    {
                        AnalyseValueExtracted(result[0], regexRefNumber, AddScannedRefValue);
                    }

                    if (!WatchNumberResultFound)
                    {
                        AnalyseValueExtracted(result[1], regexWatchNumber, AddScannedNumberValue);
                    }
                }

                #region Place to log with Insights 2

            }
            finally
            {
                methodTimerStopwatch.Stop();
                Trace.WriteLine($"ScanViewModel.RecogniseBoth {methodTimerStopwatch.ElapsedMilliseconds}ms");
            }

            #endregion
        }

        /// <summary>
        /// Only the matched substring, not the whole line, is handed to the add callback. A blank
        /// line or a failed match calls nothing.
        /// </summary>
        private void AnalyseValueExtracted(string extractedString, string regexExpression, Action<string> actionAdd)
        {
            Match actionMatch;

            #region Place to log with Insights

            var methodParamTimerStopwatch = Stopwatch.StartNew();
            try
            {
                #endregion

                if (!string.IsNullOrWhiteSpace(extractedString))
                {
                    actionMatch = Regex.Match(extractedString.Trim(), regexExpression);

                    if (actionMatch.Success)
                    {
                        actionAdd(actionMatch.Value);
                    }
                }

                #region Place to log with Insights 2

            }
            finally
            {
                methodParamTimerStopwatch.Stop();
                Trace.WriteLine($"ScanViewModel.AnalyseValueExtracted {methodParamTimerStopwatch.ElapsedMilliseconds}ms");
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Does not check the found flags itself and sends whatever the result properties currently
        /// hold. The scan time is truncated to whole seconds, so 83.7 s is sent as 83.
        /// </summary>
        protected virtual async Task ScanComplete()
        {
            DateTime endTime = DateTime.Now;
            TimeSpan duration = endTime.Subtract(this.startTime);

            /*NOTE: Insights - scan success*/
            Analytics.TrackEvent(EventConstants.ScanSuccessEvent, new Dictionary<string, string>
            {
                { EventConstants.ScanTimeEvent, ((int)duration.TotalSeconds).ToString() }
            });

            var confirmData = new ConfirmData()
            {
                ReferenceNumber = (SettingsWrapper.BrandPrefix + WatchRefResult),
                WatchNumber = WatchNumberResult,
                IsReturn = shopUserData.SellOutIsReturn,
                SelectedShop = shopUserData.SelectedShop,
                LastImageBytes = LastScannedImage,
                IsSkippedScan = false,
                WarrantyCardNumber = WarrantyCardNumber
            };

            // A missing warranty date falls back to the moment of confirmation.
            confirmData.WarrantyDate = shopUserData.WarrantyDate ?? DateTime.Now;
            confirmData.TransactionDate = shopUserData.SalesDateTime;
            confirmData.IsAlreadyPaired = IsAlreadyPaired;

            confirmData.DeviceName = shopUserData.DeviceName;
            confirmData.DeviceCode = shopUserData.DeviceCode;
            confirmData.DeviceTokenId = shopUserData.DeviceTokenId;
            confirmData.ClientNationality = shopUserData.ClientNationality;
            confirmData.WarrantyCardValidated = shopUserData.WarrantyCardValidated;

            await Navigate<ConfirmViewModel, ConfirmData>(confirmData);
        }

        public IMvxAsyncCommand GoToHomeCommand =>
            goToHomeCommand ??
            (goToHomeCommand =
             new MvxAsyncCommand(async () =>
             {
                 // The cancel event is logged before navigating, so it is recorded even if
                 // navigation fails.
                 Analytics.TrackEvent(EventConstants.ScanCancelEvent);

                 await Navigate<HomeViewModel>();
             }));

        protected async Task NavigateWithAlertToHome(string message, string title)
        {
            // The alert comes 500 ms after navigation to home completes, not before it.
            await Navigate<HomeViewModel>();
            await Task.Delay(500);

            UserDialogs.Alert(message, title, "OK");
        }

        public IMvxAsyncCommand SkipScanCommand =>
            skipScanCommand ??
            (skipScanCommand = new MvxAsyncCommand(ExecuteSkipScanCommand));

        /// <summary>
        /// Skipped scans send only the brand prefix as the reference and an empty watch number, and
        /// IsAlreadyPaired is forced to false. Unlike ScanComplete, this method does not copy
        /// WarrantyCardValidated.
        /// </summary>
        protected virtual async Task ExecuteSkipScanCommand()
        {
            /*NOTE: Insights - Enter manually*/
            Analytics.TrackEvent(EventConstants.EnterManuallyEvent);

            var confirmData = new ConfirmData()
            {
                ReferenceNumber = SettingsWrapper.BrandPrefix,
                WatchNumber = string.Empty,
                IsReturn = shopUserData.SellOutIsReturn,
                SelectedShop = shopUserData.SelectedShop,
                LastImageBytes = LastScannedImage,
                IsSkippedScan = true,
                WarrantyCardNumber = string.Empty
            };

            confirmData.WarrantyDate = shopUserData.WarrantyDate ?? DateTime.Now;
            confirmData.TransactionDate = shopUserData.SalesDateTime;
            confirmData.IsAlreadyPaired = false;

            confirmData.DeviceName = shopUserData.DeviceName;
            confirmData.DeviceCode = shopUserData.DeviceCode;
            confirmData.DeviceTokenId = shopUserData.DeviceTokenId;
            confirmData.ClientNationality = shopUserData.ClientNationality;

            await Navigate<ConfirmViewModel, ConfirmData>(confirmData);
        }
    }
}
