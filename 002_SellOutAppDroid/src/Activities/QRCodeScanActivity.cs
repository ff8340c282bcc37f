/*
 * Starts a barcode scan behind a custom overlay that shows a brand-specific aiming image together
 * with cancel and skip buttons. OnCreate inflates the overlay, gives it to a new
 * MobileBarcodeScanner registered in the MvvmCross container as MobileBarcodeScannerBase, and
 * fills its texts. SetupView chooses which aiming image is visible from the brand and
 * HasScannedOnce, and runs again when HasScannedOnce changes. OnResume starts the scan command
 * once per activity instance. Changes to IsLoading switch a loading dialog and the skip button.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Commands;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Theme;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;
using System;
using System.ComponentModel;
using ZXing.Mobile;

namespace SellOutApp.Droid.Activities
{
    /// <summary>
    /// NoHistory keeps this screen out of the back stack once the user leaves it.
    /// </summary>
    [Activity(NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/CustomAppTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class QRCodeScanActivity : BaseApplicationMvxActivity<QRCodeScanViewModel>
    {
        protected override int LayoutId => Resource.Layout.QRCodeScanActivity;

        private TextView title;
        private TextView description;
        private TextView cancelButton;
        private TextView skipButton;
        private ImageView datamatrixCardAim;
        private ImageView datamatrixCardAim_002_1;
        private ImageView datamatrixCardAim_002_2;
        private ImageView qrcodeCardAim003;
        private ImageView qrcodeCardAim001;
        private ImageView codeExample;
        private ImageView datamatrixAim_007_1;
        private ImageView datamatrixAim_007_2;
        /// <summary>
        /// Set on the first resume so that later resumes of the same instance do not start another
        /// scan.
        /// </summary>
        bool hasScanned;

        protected override void OnCreate(Bundle? bundle)
        {
            base.OnCreate(bundle);

            // Inflated without a parent because it is handed to the scanner as its overlay, not
            // placed in this activity's own layout.
            var customOverlay = LayoutInflater.From(this).Inflate(Resource.Layout.BCodeCustomOverlay, null);

            var mobileBarcodeScanner = new MobileBarcodeScanner
            {
                UseCustomOverlay = true,
                CustomOverlay = customOverlay
            };

            // Code that resolves MobileBarcodeScannerBase from the container receives this
            // scanner, whose overlay holds the views looked up below.
            Mvx.IoCProvider.RegisterSingleton<MobileBarcodeScannerBase>(mobileBarcodeScanner);
            // ZXing's mobile scanner has to be initialised with the application before it can
            // scan.
            MobileBarcodeScanner.Initialize(Application);

            // These lookups run on the overlay, not on the activity, because the header, texts and
            // buttons live in the overlay layout.
            var header = customOverlay.FindViewById<RelativeLayout>(Resource.Id.header);
            header.SetBackgroundColor(this.ThemeTextColor);

            this.title = customOverlay.FindViewById<TextView>(Resource.Id.title);
            this.description = customOverlay.FindViewById<TextView>(Resource.Id.description);
            this.cancelButton = customOverlay.FindViewById<TextView>(Resource.Id.cancelButton);
            this.skipButton = customOverlay.FindViewById<TextView>(Resource.Id.skipButton);

            // These texts and the skip flag come from static members of the view model type, not
            // from the instance. Invisible keeps the skip button's space in the layout.
            this.skipButton.Visibility = QRCodeScanViewModel.IsQrCodeValidationEnabled ? ViewStates.Visible : ViewStates.Invisible;
            this.cancelButton.Text = QRCodeScanViewModel.CancelText;
            this.skipButton.Text = QRCodeScanViewModel.SkipScanText;
            this.SetViewTextColorToThemeColor(this.cancelButton);
            this.SetViewTextColorToThemeColor(this.skipButton);

            this.qrcodeCardAim001 = customOverlay.FindViewById<ImageView>(Resource.Id.qrcode_card_brand_001);
            this.qrcodeCardAim003 = customOverlay.FindViewById<ImageView>(Resource.Id.qrcode_card_brand_003);
            this.datamatrixCardAim = customOverlay.FindViewById<ImageView>(Resource.Id.datamatrix_card_brand_003);
            this.datamatrixCardAim_002_1 = customOverlay.FindViewById<ImageView>(Resource.Id.datamatrix_card_brand_002_1);
            this.datamatrixCardAim_002_2 = customOverlay.FindViewById<ImageView>(Resource.Id.datamatrix_card_brand_002_2);
            this.datamatrixAim_007_1 = customOverlay.FindViewById<ImageView>(Resource.Id.datamatrix_card_brand_007_1);
            this.datamatrixAim_007_2 = customOverlay.FindViewById<ImageView>(Resource.Id.datamatrix_card_brand_007_2);
            this.codeExample = customOverlay.FindViewById<ImageView>(Resource.Id.card_view);
            // For these two brand values, the example card image is replaced with a different
            // drawable.
            if (SettingsWrapper.Brand == Core.Services.Brand.Dralalin
                || SettingsWrapper.Brand == Core.Services.Brand.Hamilton)
            {
                codeExample.SetImageResource(Resource.Drawable.mars_cards);
            }

            // Attached once here and never removed, unlike the property-change handler.
            this.cancelButton.Click += this.CancelButton_ClickAsync;
            this.skipButton.Click += this.SkipButton_Click;

            SetupView();
        }

        /// <summary>
        /// Hides every aiming image and then shows at most the ones chosen for the current brand.
        /// For the brand that uses qrcodeCardAim003, the QR aim is shown before the first scan, and
        /// once HasScannedOnce becomes true it is swapped for datamatrixCardAim. The other
        /// two-image brands follow the same first and second pattern.
        /// </summary>
        private void SetupView()
        {
            this.title.Text = this.ViewModel.TitleText;
            this.description.Text = this.ViewModel.DescriptionText;

            this.qrcodeCardAim001.Visibility = ViewStates.Invisible;
            this.qrcodeCardAim003.Visibility = ViewStates.Invisible;
            this.datamatrixCardAim.Visibility = ViewStates.Invisible;
            this.datamatrixCardAim_002_1.Visibility = ViewStates.Invisible;
            this.datamatrixCardAim_002_2.Visibility = ViewStates.Invisible;
            this.datamatrixAim_007_1.Visibility = ViewStates.Invisible;
            this.datamatrixAim_007_2.Visibility = ViewStates.Invisible;
            // Brands without a case keep every aiming image hidden.
            switch (SettingsWrapper.Brand)
            {
                case Core.Services.Brand.Omega:
                    this.qrcodeCardAim001.Visibility = ViewStates.Visible;
                    break;
                case Core.Services.Brand.Dorvera:
                    this.qrcodeCardAim003.Visibility = this.ViewModel.HasScannedOnce ? ViewStates.Invisible : ViewStates.Visible;
                    this.datamatrixCardAim.Visibility = this.ViewModel.HasScannedOnce ? ViewStates.Visible : ViewStates.Invisible;
                    break;
                case Core.Services.Brand.Dralalin:
                    this.datamatrixCardAim_002_1.Visibility = this.ViewModel.HasScannedOnce ? ViewStates.Invisible : ViewStates.Visible;
                    this.datamatrixCardAim_002_2.Visibility = this.ViewModel.HasScannedOnce ? ViewStates.Visible : ViewStates.Invisible;
                    break;
                case Core.Services.Brand.Hamilton:
                    this.datamatrixAim_007_1.Visibility = this.ViewModel.HasScannedOnce ? ViewStates.Invisible : ViewStates.Visible;
                    this.datamatrixAim_007_2.Visibility = this.ViewModel.HasScannedOnce ? ViewStates.Visible : ViewStates.Invisible;
                    break;
                default:
                    break;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Removing before adding keeps a single subscription across repeated resumes, since
            // OnPause does not unsubscribe.
            this.ViewModel.PropertyChanged -= this.ViewModel_PropertyChanged;
            this.ViewModel.PropertyChanged += this.ViewModel_PropertyChanged;

            if (!hasScanned)
            {
                hasScanned = true;
                // hasScanned is already true here, so if the view model or the command is null, no
                // scan starts on any later resume either.
                ViewModel?.ScanQRcodesCommand?.Execute();
            }                
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(this.ViewModel.HasScannedOnce))
            {
                // Swaps the aiming image from the first to the second once the view model records
                // a scan.
                SetupView();
            }
            if (e.PropertyName == nameof(this.ViewModel.IsLoading))
            {
                if (this.ViewModel.IsLoading)
                {
                    this.skipButton.Enabled = false;
                    // While loading, skip is disabled and a masked dialog shows the view model's
                    // loading text.
                    UserDialogs.Instance.ShowLoading(QRCodeScanViewModel.LoadingText, MaskType.Black);
                }
                else
                {
                    this.skipButton.Enabled = true;
                    UserDialogs.Instance.HideLoading();
                }
            }
        }

        private async void CancelButton_ClickAsync(object sender, EventArgs e)
        {
            // Scanning is stopped before the navigation home runs.
            this.ViewModel.StopScanning();
            await this.ViewModel.GoToHomeCommand?.ExecuteAsync();
        }

        private async void SkipButton_Click(object sender, EventArgs e)
        {
            await this.ViewModel.SkipScanAsync();
        }
    }
}
