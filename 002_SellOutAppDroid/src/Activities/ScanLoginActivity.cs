/*
 * Scans a code to pair the phone, using a custom overlay with a title, description and cancel
 * button filled from the view model. OnCreate builds the overlay, creates a scanner that carries
 * it and registers that scanner in the container as MobileBarcodeScannerBase. Every OnResume then
 * runs PairPhoneCommand.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross;
using SellOutApp.Core.Services;
using SellOutApp.Core.Services.Theme;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;
using System;
using ZXing.Mobile;
using Acr.UserDialogs;

namespace SellOutApp.Droid.Activities
{
    [Activity(NoHistory = true, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/CustomAppTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class ScanLoginActivity : BaseApplicationMvxActivity<ScanLoginViewModel>
    {
        protected override int LayoutId => Resource.Layout.QRCodeScanActivity;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The overlay comes from its own layout, separate from the activity layout set by
            // LayoutId.
            var customOverlay = LayoutInflater.From(this).Inflate(Resource.Layout.LoginScanActivity, null);


            var header = customOverlay.FindViewById<View>(Resource.Id.header);
            header.SetBackgroundColor(this.ThemeTextColor);

            var title = customOverlay.FindViewById<TextView>(Resource.Id.title);
            var description = customOverlay.FindViewById<TextView>(Resource.Id.description);
            var cancelButton = customOverlay.FindViewById<TextView>(Resource.Id.cancelButton);



            title.Text = ViewModel.TitleText;
            description.Text = ViewModel.DescriptionText;

            cancelButton.Text = ViewModel.CancelText;
            this.SetViewTextColorToThemeColor(cancelButton);
            // Cancel only stops scanning; this handler does not navigate anywhere.
            cancelButton.Click += this.CancelButton_ClickAsync;


            var mobileBarcodeScanner = new MobileBarcodeScanner
            {
                UseCustomOverlay = true,
                CustomOverlay = customOverlay
            };

            // The overlay's texts and handler are set before the scanner is created and
            // registered.
            Mvx.IoCProvider.RegisterSingleton<MobileBarcodeScannerBase>(mobileBarcodeScanner);
            MobileBarcodeScanner.Initialize(Application);
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // Runs on every resume, unlike QRCodeScanActivity, which starts its scan only once per
            // instance.
            await ViewModel.PairPhoneCommand.ExecuteAsync();
        }

        private void CancelButton_ClickAsync(object sender, EventArgs e)
        {
            this.ViewModel.StopScanning();
        }
    }
}
