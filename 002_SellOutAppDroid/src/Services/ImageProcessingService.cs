/*
 * Bitmap helpers that resize an image to a bounded size and recolour one in place, each logging
 * its elapsed milliseconds through Trace even when it throws.
 */
using System.Diagnostics;
using Android.Graphics;

namespace SellOutApp.Droid.Services
{
    public static class ImageProcessingService
    {
        /// <summary>
        /// Scale a Bitmap so that its longest axis matches a certain size
        /// </summary>
        public static Bitmap DownscaleToMaxAllowedDimension(Bitmap bitmap, int maxAllowedResolution = 1024)
        {
            // set bitmap resolution whilst keeping aspect ratio
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var actualWidth = bitmap.Width;
                var actualHeight = bitmap.Height;

                int maxScaledWidth;
                int maxScaledHeight;
                // The longer side becomes maxAllowedResolution and the other keeps the ratio by
                // integer division: 4000x3000 at 1024 gives 1024x768, a square takes the else
                // branch as 1024x1024, and 500x400 is enlarged to 1024x819.
                if (actualWidth > actualHeight)
                {
                    maxScaledWidth = maxAllowedResolution;
                    maxScaledHeight = (actualHeight * maxAllowedResolution) / actualWidth;
                }
                else
                {
                    maxScaledHeight = maxAllowedResolution;
                    maxScaledWidth = (actualWidth * maxAllowedResolution) / actualHeight;
                }

                return Bitmap.CreateScaledBitmap(bitmap, maxScaledWidth, maxScaledHeight, false);
            }
            finally
            {
                stopwatch.Stop();
                Trace.WriteLine($"ImageProcessingService.{nameof(DownscaleToMaxAllowedDimension)} {stopwatch.ElapsedMilliseconds}ms");
            }
        }

        /// <summary>
        /// Apply a filter on a given image to set the contrast & brightness
        /// </summary>
        public static Bitmap ChangeBitmapContrastBrightness(Bitmap originalBitmap)
        {
            var stopWatch = Stopwatch.StartNew();
            try
            {
                // The canvas draws into originalBitmap itself, so the bitmap must be mutable and
                // the return value is the same instance, now recoloured.
                var canvas = new Canvas(originalBitmap);

                var paint = new Paint();
                // Values use a 0–255 scale and results are clamped: red becomes 1.25R−150, so
                // R=200 gives 100 and any R up to 120 gives 0, green and blue minus 255 always end
                // at 0, and alpha is kept.
                paint.SetColorFilter(new ColorMatrixColorFilter(new float[]
                {
                    //R,  G,  B,  A,  Const
                    1.25f, 0,  0,  0,  -150,  // R
                    0,     1,  0,  0,  -255,  // G
                    0,     0,  1,  0,  -255,  // B
                    0,     0,  0,  1,     0,  // A
                }));

                canvas.DrawBitmap(originalBitmap, 0, 0, paint);
                return originalBitmap;
            }
            finally
            {
                stopWatch.Stop();
                Trace.WriteLine($"{nameof(ImageProcessingService)}.{nameof(ChangeBitmapContrastBrightness)} {stopWatch.ElapsedMilliseconds}ms");
            }
        }
    }
}
