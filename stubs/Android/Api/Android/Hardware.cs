// Stand-in for Android.Hardware.Camera of Mono.Android: the old camera API the app calls (open,
// parameters, preview, picture, autofocus), taking its frames from the device's camera
// (Camera.FrameSource).
using System;
using System.Collections.Generic;
using System.IO;
using Android.Graphics;
using Android.OS;

namespace Android.Hardware
{
    /// <summary>
    /// Mimics the old Android camera with one fixed camera whose frames come from FrameSource or a
    /// grey blank of FrameSize. Only some calls check for release, and settings are stored without
    /// validation, where Android's setParameters throws on unsupported values.
    /// </summary>
    public class Camera : Java.Lang.Object
    {
        /// <summary>
        /// Set by the device: returns what the camera sees now, as a new landscape bitmap (it may be
        /// called from any thread). Unset: a blank grey frame of FrameSize.
        /// </summary>
        public static Func<Bitmap> FrameSource { get; set; }

        /// <summary>The sensor's preview size (Parameters.PreviewSize); 1920x1080 unless the device says otherwise.</summary>
        public static (int Width, int Height) FrameSize { get; set; } = (1920, 1080);

        /// <summary>The current frame: the device's, or a blank one.</summary>
        public static Bitmap NextFrame()
        {
            var frame = FrameSource?.Invoke();
            if (frame != null) return frame;
            var blank = Bitmap.CreateBitmap(FrameSize.Width, FrameSize.Height, Bitmap.Config.Argb8888);
            blank.EraseColor(Color.Gray);
            return blank;
        }

        Parameters parameters = new Parameters();

        Camera() { }

        /// <summary>The camera open and not yet released: as on Android, it refuses another Open.</summary>
        static Camera open;

        /// <summary>
        /// Fixed at one camera, unlike Android, which reports the device's count.
        /// </summary>
        public static int NumberOfCameras => 1;
        public static Camera Open() => Open(0);
        /// <summary>
        /// The cameraId is ignored: every id opens the same single camera.
        /// </summary>
        public static Camera Open(int cameraId)
        {
            lock (typeof(Camera))
            {
                if (open != null) throw new Java.Lang.RuntimeException("Fail to connect to camera service");
                return open = new Camera();
            }
        }

        /// <summary>The phone switched off: the camera is free again.</summary>
        public static void ReleaseAll() { lock (typeof(Camera)) open = null; }

        public bool IsPreviewing { get; private set; }
        public bool IsReleased { get; private set; }
        public int DisplayOrientation { get; private set; }
        public SurfaceTexture PreviewTexture { get; private set; }

        public Parameters GetParameters() => parameters.Copy();
        public void SetParameters(Parameters p) => parameters = p.Copy();
        public void SetPreviewTexture(SurfaceTexture surfaceTexture) { CheckReleased(); PreviewTexture = surfaceTexture; }
        public void SetDisplayOrientation(int degrees) => DisplayOrientation = degrees;
        public void StartPreview() { CheckReleased(); IsPreviewing = true; }
        public void StopPreview() => IsPreviewing = false;
        public void Release()
        {
            IsReleased = true;
            IsPreviewing = false;
            lock (typeof(Camera)) if (open == this) open = null;
        }
        /// <summary>
        /// Empty body: nothing to cancel, since AutoFocus reports straight away.
        /// </summary>
        public void CancelAutoFocus() { }

        void CheckReleased()
        {
            if (IsReleased) throw new Java.Lang.RuntimeException("Camera is being used after Camera.release() was called");
        }

        /// <summary>Takes the current frame as a JPEG; the preview stops; callbacks come on the UI thread.</summary>
        public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
        {
            CheckReleased();
            if (!IsPreviewing) throw new Java.Lang.RuntimeException("takePicture failed");
            IsPreviewing = false;
            byte[] bytes;
            using (var frame = NextFrame())
            using (var stream = new MemoryStream())
            {
                // The JPEG always has the frame's own size: PictureSize and FlashMode are ignored,
                // unlike Android, where the picture follows the parameters.
                frame.Compress(Bitmap.CompressFormat.Jpeg, parameters.JpegQuality, stream);
                bytes = stream.ToArray();
            }
            Looper.Post(() =>
            {
                shutter?.OnShutter();
                raw?.OnPictureTaken(null, this);
                jpeg?.OnPictureTaken(bytes, this);
            });
        }

        public void AutoFocus(IAutoFocusCallback callback)
        {
            CheckReleased();
            var success = IsPreviewing;
            Looper.Post(() => callback?.OnAutoFocus(success, this));
        }

        public interface IPictureCallback { void OnPictureTaken(byte[] data, Camera camera); }
        public interface IAutoFocusCallback { void OnAutoFocus(bool success, Camera camera); }
        public interface IShutterCallback { void OnShutter(); }

        public class Size : Java.Lang.Object
        {
            public Size(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class Parameters : Java.Lang.Object
        {
            public const string FocusModeAuto = "auto";
            public const string FocusModeContinuousPicture = "continuous-picture";
            public const string FocusModeContinuousVideo = "continuous-video";
            public const string FocusModeFixed = "fixed";
            public const string FocusModeInfinity = "infinity";
            public const string FocusModeMacro = "macro";
            public const string FlashModeOff = "off";
            public const string FlashModeOn = "on";
            public const string FlashModeAuto = "auto";
            public const string FlashModeTorch = "torch";

            public string FocusMode { get; set; } = FocusModeAuto;
            public string FlashMode { get; set; } = FlashModeOff;
            public int JpegQuality { get; set; } = 90;
            public Size PreviewSize { get; private set; } = new Size(FrameSize.Width, FrameSize.Height);
            public Size PictureSize { get; private set; } = new Size(FrameSize.Width, FrameSize.Height);
            public IList<Size> SupportedPreviewSizes => new List<Size> { new Size(FrameSize.Width, FrameSize.Height) };
            public IList<Size> SupportedPictureSizes => new List<Size> { new Size(FrameSize.Width, FrameSize.Height) };
            public IList<string> SupportedFocusModes => new List<string> { FocusModeAuto, FocusModeContinuousPicture, FocusModeContinuousVideo };
            public IList<string> SupportedFlashModes => new List<string> { FlashModeOff, FlashModeTorch };

            public void SetPreviewSize(int width, int height) => PreviewSize = new Size(width, height);
            public void SetPictureSize(int width, int height) => PictureSize = new Size(width, height);

            internal Parameters Copy() => new Parameters
            {
                FocusMode = FocusMode, FlashMode = FlashMode, JpegQuality = JpegQuality,
                PreviewSize = new Size(PreviewSize.Width, PreviewSize.Height),
                PictureSize = new Size(PictureSize.Width, PictureSize.Height),
            };
        }
    }
}
