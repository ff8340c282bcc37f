/*
 * Reads the watch reference and number from the live camera image. OnResume opens the camera,
 * shows its preview in a GPUImageView and, after 2 s, starts a 50 ms timer. On each tick the
 * preview is captured, ApplyImageFilter cuts out the scan window, adjusts it and sends JPEG bytes
 * to the view model's interpret command. The newest full frame is kept under frameLock and handed
 * to the view model as PNG when the skip button appears or when both results are found; finding
 * both also stops capture and navigates. OnPause stops capture and releases the camera.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using JP.CO.Cyberagent.Android.Gpuimage;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;
using SellOutApp.Droid.Services;

namespace SellOutApp.Droid.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.Landscape, Theme = "@style/CustomAppTheme", LaunchMode = LaunchMode.SingleTask, NoHistory = true)]
    public class ScanActivity : BaseApplicationMvxActivity<ScanViewModel>
    {
        #region fields
        /// <summary>
        /// Opened in OnResume and released in OnPause, so it is held only while the activity is in
        /// the foreground.
        /// </summary>
        private Android.Hardware.Camera camera;

        private GPUImageView gpuImageView;

        /// <summary>
        /// Newest full captured frame. Each capture recycles the previous one and takes its place,
        /// and it is compressed for the view model when a hand-over is due.
        /// </summary>
        private Bitmap lastScannedImage;

        /// <summary>Held while the last frame is replaced (the old one recycled) or handed over.</summary>
        private readonly object frameLock = new object();

        private Timer timer;

        private Button skipButton;

        /// <summary>
        /// Uses Invisible rather than Gone, so the button keeps its layout space.
        /// SetupBindingsForSkipButton binds this property to IsSkipScanButtonHidden.
        /// </summary>
        public bool SkipButtonHidden
        {
            get => skipButton.Visibility == ViewStates.Invisible;
            set
            {
                var visbilityValue = value ? ViewStates.Invisible : ViewStates.Visible;
                skipButton.Visibility = visbilityValue;
            }
        }
        #endregion

        #region contructor
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            gpuImageView = _view.FindViewById<GPUImageView>(Resource.Id.scan_camera);
            skipButton = _view.FindViewById<Button>(Resource.Id.button_skip_scan);
        }
        #endregion

        protected override int LayoutId => Resource.Layout.activity_Scan;

        #region overrides
        protected override void OnResume()
        {
            base.OnResume();

            // Opens the default camera on every resume; OnPause stops the preview and releases the
            // camera.
            camera = Android.Hardware.Camera.Open();
            var parameters = camera.GetParameters();
            // Continuous video focus keeps the camera refocusing on its own while frames are
            // captured.
            parameters.FocusMode = Android.Hardware.Camera.Parameters.FocusModeContinuousVideo;
            camera.SetParameters(parameters);
            gpuImageView.SetUpCamera(camera);
            camera.StartPreview();
            // AutoReset keeps its default, so the timer fires every 50 ms until stopped. A tick
            // can arrive while an earlier capture is still running.
            timer = new System.Timers.Timer(50) { Interval = 50 };
            timer.Elapsed += CaptureImage;

            // Capture begins 2 s after resume. If OnPause runs first, CaptureImage is already
            // detached, so enabling the timer captures nothing.
            Task.Factory.StartNew(async () =>
            {
                await Task.Delay(2000);
                timer.Enabled = true;
                timer.Start();
            });

            SetupBindingsForSkipButton();

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.IsSkipScanButtonHidden))
            {
                // When the skip button becomes visible, the latest frame is handed to the view
                // model.
                if (!ViewModel.IsSkipScanButtonHidden)
                {
                    lock (frameLock) ViewModel.LastScannedImage = CompressBitmapToByteArray(lastScannedImage);
                }
            }

            if (e.PropertyName == nameof(ViewModel.WatchRefResultFound)
                || e.PropertyName == nameof(ViewModel.WatchNumberResultFound))
            {
                // Once both results are present, capture stops, the final frame is handed over,
                // the view model navigates and the preview stops. A capture already in progress
                // may still finish after Stop.
                if (ViewModel.WatchRefResultFound && ViewModel.WatchNumberResultFound)
                {
                    timer.Stop();

                    // The lock stops the capture path from recycling this frame while it is being
                    // compressed.
                    lock (frameLock) ViewModel.LastScannedImage = CompressBitmapToByteArray(lastScannedImage);
                    ViewModel.NavigateCommand?.Execute();

                    camera.StopPreview();
                }
            }
        }

        private byte[] CompressBitmapToByteArray(Bitmap bitmap)
        {
            // The frame is first downscaled by ImageProcessingService, and the resized copy is
            // disposed after compression. PNG is lossless, so the quality value 100 has no effect.
            using (var stream = new MemoryStream())
            {
                using (var resized = ImageProcessingService.DownscaleToMaxAllowedDimension(bitmap))
                    resized.Compress(Bitmap.CompressFormat.Png, 100, stream);
                return stream.ToArray();
            }
        }

        private void SetupBindingsForSkipButton()
        {
            var bindingSet = this.CreateBindingSet<ScanActivity, ScanViewModel>();
            bindingSet.Bind(this).For(x => x.SkipButtonHidden).To(x => x.IsSkipScanButtonHidden);
            bindingSet.Apply();
        }

        protected override void OnPause()
        {
            base.OnPause();

            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            // Detaching the handler before Stop means any tick that still fires does no capture. A
            // new timer is built on the next resume.
            timer.Elapsed -= CaptureImage;
            timer.Stop();
            camera.StopPreview();
            camera.Release();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Declared async void because it is a timer event handler. With overlapping ticks, several
        /// captures can be in progress at once.
        /// </summary>
        private async void CaptureImage(object sender, ElapsedEventArgs e)
        {
            await ApplyImageFilter(gpuImageView.Capture());
        }

        /// <summary>
        /// Centres a 16:9 band, then keeps the full frame for hand-over (recycling the one it
        /// replaces, whose band is cut) and crops the scan window from the band. Example: a
        /// 1920x1080 frame gives width 1920 and start 0; a 1440x1080 frame gives width 1440,
        /// height 810 and top 135.
        /// </summary>
        private async Task ApplyImageFilter(Bitmap bitmap)
        {
            int width16by9 = Math.Min(bitmap.Width, (int)(bitmap.Height / 9.0f * 16.0f));
            int height16by9 = Math.Min(bitmap.Height, (int)(bitmap.Width / 16.0f * 9.0f));
            int start16by9 = (int)((bitmap.Width - width16by9) / 2.0f);

            // The 16:9 band is a new bitmap and is disposed after use. The full frame is kept as
            // lastScannedImage, so it is not disposed here.
            using (var bitmap16by9 = Bitmap.CreateBitmap(bitmap, start16by9, (bitmap.Height - height16by9) / 2, width16by9, height16by9))
            {
                lock (frameLock)
                {
                    lastScannedImage?.Recycle();
                    lastScannedImage = bitmap;
                }
                // we take into account our scan window's appearance, after switching it to 16:9 ratio.
                float startX = 0.21205357142857144f;
                float startY = 0.22321428571428573f;
                float width = 0.35714285714285715f;
                float height = 0.22321428571428573f;
                using (var croppedBitmapBoth = Bitmap.CreateBitmap(bitmap16by9, (int)(bitmap16by9.Width * startX), (int)(bitmap16by9.Height * startY), (int)(bitmap16by9.Width * width), (int)(bitmap16by9.Height * height)))
                {
                    // This contrast- and brightness-adjusted copy is what is sent for recognition.
                    var bmap = ImageProcessingService.ChangeBitmapContrastBrightness(croppedBitmapBoth);

                    using (var photoOutputStream = new MemoryStream())
                    {
                        // Encoded as JPEG at quality 40. The bytes are sent only once
                        // TesseractInitialised is true; otherwise the tick sends nothing, though
                        // the frame was still kept.
                        bmap.Compress(Bitmap.CompressFormat.Jpeg, 40, photoOutputStream);

                        if (ViewModel.TesseractInitialised)
                        {
                            await ViewModel.IntepretImageCommand?.ExecuteAsync(photoOutputStream.ToArray());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Use for debugging.
        /// </summary>
        private void SaveImageToPhone(Bitmap bitmap)
        {
            // Writes into a crops folder on external storage, naming each file by the current tick
            // count. If the folder is missing, this call only creates it, and frames are saved
            // from the next call on.
            string imagedir = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "crops");

            if (System.IO.Directory.Exists(imagedir))
            {
                string imagePath = System.IO.Path.Combine(imagedir, string.Format("image_{0}.png", DateTime.Now.Ticks));
                if (!File.Exists(imagePath))
                {
                    using (var imageStream = new FileStream(imagePath, FileMode.Create))
                    {
                        bitmap.Compress(Bitmap.CompressFormat.Png, 85, imageStream);
                    }
                }
            }
            else
            {
                System.IO.Directory.CreateDirectory(imagedir);
            }
        }
        #endregion
    }
}
