/*
 * Shows a portrait camera preview on a TextureView, lets the user tap to autofocus and take a
 * picture, then crops, downscales and JPEG-compresses the shot and passes the bytes to the view
 * model's confirm command. The camera is opened in OnResume and released and nulled in OnPause.
 * The surface callback reopens the camera if it is null and sizes the preview. The ratios it
 * computes are reused later to crop the taken picture.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using SellOutApp.Core.Services;
using SellOutApp.Core.ViewModels;
using SellOutApp.Droid.Activities.Base;
using SellOutApp.Droid.Services;
using Tesseract.Droid;

namespace SellOutApp.Droid.Activities
{
    /// <summary>
    /// NoHistory keeps this activity out of the back stack once the user leaves it, and SingleTask
    /// keeps a single instance in its task.
    /// </summary>
    [Activity(Theme = "@style/CustomAppTheme", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait,
     NoHistory = true)]
    public class PictureActivity : BaseApplicationMvxActivity<PictureViewModel>, TextureView.ISurfaceTextureListener,
        Android.Hardware.Camera.IPictureCallback, Android.Hardware.Camera.IAutoFocusCallback
    {

        /// <summary>
        /// Set only between OnResume and OnPause, where it is nulled; the surface and tap callbacks
        /// use ?. or reopen it when it is null.
        /// </summary>
        private Android.Hardware.Camera camera;
        private TextView titleTextView;
        private TextView descriptionTextView;
        private TextureView cameraTextureView;
        private FrameLayout pictureCameraFrameLayout;
        private TextView cancelButton;
        private ImageButton takePictureButton;

        protected override int LayoutId
        {
            get
            {
                return Resource.Layout.picture;
            }
        }
        /// <summary>
        /// cropRatio is view height over preview width and previewRatio is view width over preview
        /// height. Both stay 1 until the surface is available, so a picture taken before then is
        /// cropped with width unchanged.
        /// </summary>
        private float cropRatio = 1f;
        private float previewRatio = 1f;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Customise the background colour
            _view.FindViewById<RelativeLayout>(Resource.Id.background).SetBackgroundColor(ThemeTextColor);
            // Set title text
            titleTextView = _view.FindViewById<TextView>(Resource.Id.picture_title);
            titleTextView.Text = ViewModel.TitleText;
            // Set description text
            descriptionTextView = _view.FindViewById<TextView>(Resource.Id.picture_description);
            descriptionTextView.Text = ViewModel.DescriptionText;
            cameraTextureView = _view.FindViewById<TextureView>(Resource.Id.camera_textureview);
            cameraTextureView.SurfaceTextureListener = this;
            pictureCameraFrameLayout = _view.FindViewById<FrameLayout>(Resource.Id.camera_container);
            pictureCameraFrameLayout.Click += PictureCameraFrameLayout_Click;
            cancelButton = _view.FindViewById<TextView>(Resource.Id.cancel_button);
            cancelButton.Text = ViewModel.CancelText;
            SetViewTextColorToThemeColor(cancelButton);

            ImageView takePictureImageView = _view.FindViewById<ImageView>(Resource.Id.take_picture_image_aim);
            // The drawable is looked up by name at runtime from the brand code; GetIdentifier
            // returns 0 when no drawable has that name.
            takePictureImageView.SetImageDrawable(ContextCompat.GetDrawable(this, Resources.GetIdentifier($"take_picture_aim_{SettingsWrapper.LaunchBrandCode}", "drawable", this.PackageName)));

            takePictureButton = _view.FindViewById<ImageButton>(Resource.Id.take_pictures_button);
            takePictureButton.SetImageDrawable(ContextCompat.GetDrawable(this, Resources.GetIdentifier($"take_picture_button_{SettingsWrapper.LaunchBrandCode}", "drawable", this.PackageName)));
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Camera.Open with no id opens the first back-facing camera; the 90-degree display
            // orientation matches the portrait-locked screen.
            camera = Android.Hardware.Camera.Open();
            var p = camera.GetParameters();
            p.FocusMode = Android.Hardware.Camera.Parameters.FocusModeContinuousVideo;
            camera.SetParameters(p);
            camera.SetPreviewTexture(cameraTextureView.SurfaceTexture);
            camera.SetDisplayOrientation(90);
            camera.StartPreview();
            // Attached here and removed in OnPause, so each resume adds one subscription; removing
            // a handler that is not attached, as after a shot, does nothing.
            cancelButton.Click += CancelButton_ClickAsync;
            takePictureButton.Click += TakePictureButton_Click;
        }

        protected override void OnPause()
        {
            base.OnPause();
            cancelButton.Click -= CancelButton_ClickAsync;
            takePictureButton.Click -= TakePictureButton_Click;
            // Released on every pause, so the next resume can open it again.
            camera.StopPreview();
            camera.Release();
            camera = null;
        }

        public void OnSurfaceTextureAvailable(Android.Graphics.SurfaceTexture surface, int width, int height)
        {
            // Notifies us that the preview surface is ready; the camera OnResume opened previews on it
            camera = camera ?? Android.Hardware.Camera.Open();
            camera.SetDisplayOrientation(90);

            var previewSize = camera.GetParameters().PreviewSize;

            // Example: a 720x1000 view with a 1920x1080 preview gives cropRatio 1000/1920 ≈ 0.521
            // and previewRatio 720/1080 ≈ 0.667.
            cropRatio = (float)height / (float)previewSize.Width;
            previewRatio = (float)width / (float)previewSize.Height;

            // The height keeps the preview's aspect: 1920 * 0.667 = 1280 in the example, which can
            // be taller than the container.
            cameraTextureView.LayoutParameters = new FrameLayout.LayoutParams(width, (int)(previewSize.Width * previewRatio), GravityFlags.Start);

            try
            {
                camera.SetPreviewTexture(surface);
                camera.StartPreview();
            }
            catch (Java.IO.IOException e)
            {
            }
        }

        private byte[] CompressBitmapToByteArray(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                // The 1024 limit is passed to the downscale service, and the result is saved as
                // JPEG at quality 60. The resized bitmap is recycled once its bytes are in the
                // stream, while the caller still owns and recycles the input bitmap.
                var resized = ImageProcessingService.DownscaleToMaxAllowedDimension(bitmap, 1024);
                resized.Compress(Bitmap.CompressFormat.Jpeg, 60, stream);
                resized.Recycle();
                return stream.ToArray();
            }
        }

        public bool OnSurfaceTextureDestroyed(Android.Graphics.SurfaceTexture surface)
        {
            // Notifies us whenever the camera is closed (eg, when leaving the activity)
            // OnPause has already released the camera when the activity is left.
            camera?.StopPreview();
            camera?.Release();
            // Returning true lets the TextureView release the SurfaceTexture itself.
            return true;
        }

        public void OnSurfaceTextureSizeChanged(Android.Graphics.SurfaceTexture surface, int width, int height)
        {
        }

        public void OnSurfaceTextureUpdated(Android.Graphics.SurfaceTexture surface)
        {
        }

        // Callback for when camera takes a picture
        public async void OnPictureTaken(byte[] image, Android.Hardware.Camera camera)
        {
            // Image data is the raw bytes
            try
            {
                // Both bitmaps are recycled after compression, so only the byte array is passed
                // on.
                var decoded = BitmapFactory.DecodeByteArray(image, 0, image.Length);
                // Crop the square section of the image that was visible in the camera view
                // Because the preview is 16:9, we need to convert the height the camera is saving to match
                var bitmap = Bitmap.CreateBitmap(decoded, 0, 0, (int)(((float)decoded.Width / previewRatio) * cropRatio), decoded.Height);
                byte[] imageBytes = CompressBitmapToByteArray(bitmap);
                decoded.Recycle();
                bitmap.Recycle();
                // On success the preview stays stopped and the button stays detached here.
                await ViewModel.GoToConfirmView.ExecuteAsync(imageBytes);
            }
            catch (Exception e)
            {
                // camera here is the callback parameter, which hides the field; restarting the
                // preview and reattaching the button lets the user try again.
                camera.StartPreview();
                takePictureButton.Click += TakePictureButton_Click;
            }
        }

        async void CancelButton_ClickAsync(object sender, EventArgs e)
        {
            await ViewModel.GoToHomeCommand?.ExecuteAsync();
        }

        //Callback for when user clicks the Take Picture button
        public void TakePictureButton_Click(object sender, EventArgs e)
        {
            // Only the JPEG callback is supplied. The preview stays stopped until it is restarted.
            // The button is detached until then, so a second tap does not take a picture in progress.
            takePictureButton.Click -= TakePictureButton_Click;
            camera.TakePicture(null, null, this);
        }

        private void PictureCameraFrameLayout_Click(object sender, EventArgs e)
        {
            // A tap on the preview container asks for a focus pass, and the result in OnAutoFocus
            // is ignored; ?. skips the request once the camera has been released.
            camera?.AutoFocus(this);
        }

        public void OnAutoFocus(bool success, Android.Hardware.Camera camera)
        {
        }
    }
}
