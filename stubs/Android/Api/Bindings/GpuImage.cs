// Stand-in for the GPUImage binding (JP.CO.Cyberagent.Android.Gpuimage): a view showing the camera
// preview whose Capture returns the current camera frame (through the filter, if one is set).
using global::Android.Content;
using global::Android.Graphics;
using global::Android.Util;
using global::Android.Widget;

namespace JP.CO.Cyberagent.Android.Gpuimage
{
    public class GPUImageView : FrameLayout
    {
        global::Android.Hardware.Camera camera;

        public GPUImageView(Context context) : base(context) { }
        public GPUImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public GPUImageFilter Filter { get; private set; }
        public void SetFilter(GPUImageFilter filter) => Filter = filter;

        public void SetUpCamera(global::Android.Hardware.Camera camera) => this.camera = camera;
        public void SetUpCamera(global::Android.Hardware.Camera camera, int degrees, bool flipHorizontal, bool flipVertical) => this.camera = camera;

        /// <summary>The frame the camera shows now (a new bitmap each call).</summary>
        public Bitmap Capture()
        {
            var frame = global::Android.Hardware.Camera.NextFrame();
            return Filter == null ? frame : Filter.Apply(frame);
        }

        public Bitmap Capture(int width, int height)
        {
            using (var frame = Capture())
                return Bitmap.CreateScaledBitmap(frame, width, height, true);
        }

        public void OnPause() { }
        public void OnResume() { }
    }

    /// <summary>A filter: identity unless it gives a colour matrix.</summary>
    public class GPUImageFilter : Java.Lang.Object
    {
        protected virtual ColorMatrix Matrix => null;

        internal Bitmap Apply(Bitmap frame)
        {
            var m = Matrix;
            if (m == null) return frame;
            var paint = new Paint();
            paint.SetColorFilter(new ColorMatrixColorFilter(m));
            new Canvas(frame).DrawBitmap(frame, 0, 0, paint);
            return frame;
        }
    }
}
