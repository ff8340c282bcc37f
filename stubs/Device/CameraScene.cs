// What the phone's camera sees: an image file, a code drawn with ZXing.Net's writer, or lines of
// printed text drawn with SkiaSharp in a Debian font. Each scene becomes a JPEG frame.
using System;
using System.IO;
using SkiaSharp;
using ZXing;
using ZXing.Common;

namespace SellOutApp.Device
{
    public static class CameraScene
    {
        public const int FrameWidth = 1920;
        public const int FrameHeight = 1080;

        public static readonly string[] FontFiles =
        {
            "/usr/share/fonts/truetype/dejavu/DejaVuSansMono.ttf",
            "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
        };

        /// <summary>An image file as the camera sees it (decoded and re-encoded as JPEG).</summary>
        public static byte[] FromFile(string path)
        {
            using var bitmap = SKBitmap.Decode(path) ?? throw new ArgumentException("not an image: " + path);
            return Jpeg(bitmap);
        }

        /// <summary>A code of the given format, drawn by ZXing.Net's writer, centred on a white frame.</summary>
        public static byte[] Code(string format, string text)
        {
            if (!Enum.TryParse<BarcodeFormat>(format, true, out var barcodeFormat))
                throw new ArgumentException("unknown code format: " + format);
            var square = barcodeFormat is BarcodeFormat.QR_CODE or BarcodeFormat.DATA_MATRIX or BarcodeFormat.AZTEC;
            var writer = new BarcodeWriterPixelData
            {
                Format = barcodeFormat,
                Options = new EncodingOptions
                {
                    Width = square ? 600 : 900,
                    Height = square ? 600 : 360,
                    Margin = 4,
                    PureBarcode = true,
                },
            };
            // A GS1 element string (a watch's datamatrix) ends its variable fields with GS, written <GS>.
            var pixels = writer.Write(text.Replace("<GS>", "\u001D"));
            using var code = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
            System.Runtime.InteropServices.Marshal.Copy(pixels.Pixels, 0, code.GetPixels(), pixels.Pixels.Length);
            using var frame = new SKBitmap(FrameWidth, FrameHeight);
            using (var canvas = new SKCanvas(frame))
            {
                canvas.Clear(SKColors.White);
                using var image = SKImage.FromBitmap(code);
                canvas.DrawImage(image, (FrameWidth - code.Width) / 2f, (FrameHeight - code.Height) / 2f, new SKSamplingOptions(SKFilterMode.Nearest), null);
            }
            return Jpeg(frame);
        }

        /// <summary>
        /// Lines of printed text, black on white, as large as fits the scan window that ScanActivity
        /// crops from the middle of a 16:9 preview (x 21%..57%, y 22%..45%).
        /// </summary>
        public static byte[] Text(params string[] lines)
        {
            var fontFile = Array.Find(FontFiles, File.Exists) ?? throw new InvalidOperationException("no DejaVu font (Debian package fonts-dejavu-core)");
            var window = SKRect.Create(FrameWidth * 0.21205357f, FrameHeight * 0.22321428f, FrameWidth * 0.35714285f, FrameHeight * 0.22321428f);
            using var typeface = SKTypeface.FromFile(fontFile);
            using var font = new SKFont(typeface, 100);
            // Shrinks the size until every line fits 90% of the window's width and all lines its height.
            while (font.Size > 12 && (Array.Exists(lines, l => font.MeasureText(l) > window.Width * 0.9f)
                                      || font.Spacing * lines.Length > window.Height * 0.9f))
                font.Size -= 2;
            using var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true };
            using var frame = new SKBitmap(FrameWidth, FrameHeight);
            using (var canvas = new SKCanvas(frame))
            {
                canvas.Clear(SKColors.White);
                var metrics = font.Metrics;
                var top = window.MidY - font.Spacing * lines.Length / 2f - metrics.Ascent;
                for (var i = 0; i < lines.Length; i++)
                {
                    var width = font.MeasureText(lines[i]);
                    canvas.DrawText(lines[i], window.MidX - width / 2f, top + i * font.Spacing, SKTextAlign.Left, font, paint);
                }
            }
            return Jpeg(frame);
        }

        private static byte[] Jpeg(SKBitmap bitmap)
        {
            using var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 95);
            return data.ToArray();
        }
    }
}
