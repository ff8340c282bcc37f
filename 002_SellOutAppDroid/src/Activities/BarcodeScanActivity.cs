/*
 * Runs a barcode scan with a custom overlay. OnCreate inflates the overlay, builds a
 * MobileBarcodeScanner around it, registers that scanner in the MvvmCross container and wires the
 * overlay buttons to view model commands. The first OnResume starts the scan through
 * ScanBarcodesCommand. When the view model reports a change to the watch reference or watch number
 * result, DisplayCustomLabels refreshes the overlay texts and icons, and once both results are
 * found it runs NavigateCommand.
 */
using System.ComponentModel;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross;
using SellOutApp.Core.Helpers;
using SellOutApp.Core.Services;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;
using SellOutApp.Droid.Services;
using ZXing;
using ZXing.Mobile;

namespace SellOutApp.Droid.Activities
{
    /// <summary>
    /// NoHistory finishes the activity once the user leaves it, so it is not kept in the back
    /// stack.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/CustomAppTheme", LaunchMode = LaunchMode.SingleTask, NoHistory = true)]
    public class BarcodeScanActivity : BaseApplicationMvxActivity<BarcodeScanViewModel>
    {
        #region fields
        private ImageView aimImageView;
        private ImageView barcodeImageView;
        private TextView dataLocatedTextView;
        private TextView pleaseScanTextView;
        private Button noBarcodeButton;
        /// <summary>
        /// Set on the first OnResume so the scan command runs once per instance, not on every
        /// return to the foreground.
        /// </summary>
        private bool hasScanned;
        #endregion

        #region constructor
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Inflated with no parent. The scanner shows it as its custom overlay, so the buttons
            // and labels below are looked up inside it rather than in the activity layout.
            var overlay = LayoutInflater.From(this).Inflate(Resource.Layout.overlay_barcode_scanner, null);
            var scanner = new MobileBarcodeScanner
            {
                UseCustomOverlay = true,
                CustomOverlay = overlay
            };

            // Registered as the MobileBarcodeScannerBase singleton, so code that resolves that
            // type from the container gets this overlay-configured scanner.
            Mvx.IoCProvider.RegisterSingleton<MobileBarcodeScannerBase>(scanner);
            MobileBarcodeScanner.Initialize(Application);

            var cancelButton = overlay.FindViewById<Button>(Resource.Id.scan_button_cancel);
            // Both cancel handlers run in the order they are added: StopScanning first, then
            // GoToHomeCommand.
            cancelButton.Click += (s, e) => ViewModel.StopScanning();
            cancelButton.Click += CancelButton_Click;

            var skipButton = overlay.FindViewById<Button>(Resource.Id.button_skip_scan);
            skipButton.Text = Utils.Translate("Scan.Skip");

            // For this brand value the skip button goes through the prompting async command. Other
            // brands skip directly.
            if (SettingsWrapper.Brand == Core.Services.Brand.Syrarex)
            {
                skipButton.Click += SkipWithPrompt;
            }
            else
            {
                skipButton.Click += SkipButton_Click;
            }

            this.noBarcodeButton = overlay.FindViewById<Button>(Resource.Id.button_no_barcode);
            noBarcodeButton.Click += NoBarcodeButton_Click;
            // For a warranty check scan the button is Gone and takes no layout space.
            noBarcodeButton.Visibility = ViewModel.IsWarrantyCheckScan ? ViewStates.Gone : ViewStates.Visible;

            this.pleaseScanTextView = overlay.FindViewById<TextView>(Resource.Id.pleaseScanLabel);

            this.dataLocatedTextView = overlay.FindViewById<TextView>(Resource.Id.dataLocatedLabel);

            this.barcodeImageView = overlay.FindViewById<ImageView>(Resource.Id.image_barcode);

            this.aimImageView = overlay.FindViewById<ImageView>(Resource.Id.image_aim);


            // Removing the handler before adding it keeps this handler subscribed at most once.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Fills the labels and icons from the current view model state. If both results are
            // already set, this call also navigates.
            this.DisplayCustomLabels();
        }
        #endregion

        protected override int LayoutId => Resource.Layout.activity_barcodeScanned;

        #region overrides
        protected override void OnResume()
        {
            base.OnResume();

            if (!hasScanned)
            {
                hasScanned = true;
                // The scan starts only after the activity is in the foreground. The labels are
                // refreshed right after, with whatever state the command has produced.
                ViewModel.ScanBarcodesCommand.Execute();
                this.DisplayCustomLabels();
            }
        }
        #endregion

        #region private methods
        #region event handling
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two result flags affect the overlay, so other property changes are ignored.
            if (e.PropertyName == nameof(ViewModel.WatchRefResultFound)
                || e.PropertyName == nameof(ViewModel.WatchNumberResultFound))
            {
                this.DisplayCustomLabels();
            }
        }

        private void CancelButton_Click(object sender, System.EventArgs e) => ViewModel.GoToHomeCommand.Execute();

        private void SkipButton_Click(object sender, System.EventArgs e) => ViewModel.SkipScanCommand.Execute();

        private void NoBarcodeButton_Click(object sender, System.EventArgs e) => ViewModel.SkipDatamatrixOrBarcodeScanCommand.Execute();

        /// <summary>
        /// Declared async void because an event handler cannot return a Task. The prompt command is
        /// awaited inside it.
        /// </summary>
        private async void SkipWithPrompt(object sender, System.EventArgs e) => await ViewModel.SkipWithPromptCommand.ExecuteAsync();

        private void DisplayCustomLabels()
        {
            // When both results are found, navigation is triggered. The labels below are still
            // updated afterwards.
            if (ViewModel.WatchNumberResultFound && ViewModel.WatchRefResultFound)
                ViewModel.NavigateCommand.Execute();

            pleaseScanTextView.Text = ViewModel.PleaseScanText;
            dataLocatedTextView.Text = ViewModel.LocationText;
            noBarcodeButton.Text = ViewModel.NoBarcodeText;
            // Both icons depend only on the watch number result. They show success once it is
            // found and the scanner look otherwise, even if only the reference was found.
            barcodeImageView.SetImageResource(ViewModel.WatchNumberResultFound ? 
                Resource.Drawable.ic_success_barcode : Resource.Drawable.ic_scanner);
            aimImageView.SetImageResource(ViewModel.WatchNumberResultFound ?
                Resource.Drawable.ic_scanner_target_success : Resource.Drawable.ic_scanner_target);
        }
        #endregion
        #endregion
    }
}
