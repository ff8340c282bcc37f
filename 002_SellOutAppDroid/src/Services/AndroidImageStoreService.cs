using System;
using System.IO;
using Android.Graphics;
using Android.OS;
using Java.IO;
using Java.Lang;

namespace SellOutApp.Droid.Services
{
    public static class AndroidImageStoreService
    {
        public static void SaveImage(byte[] croppedBytes, string fileSuffix)
        {
            // File name is local time plus suffix, e.g. "2024-05-3--14-07-09-1234_x.jpg"; two
            // saves with the same suffix in the same tenth of a millisecond target the same path.
            var imagePath = System.IO.Path.Combine(
                Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures).ToString(),
                DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss-ffff") + fileSuffix + ".jpg");

            var outputStream = new FileOutputStream(imagePath);

            try
            {
                outputStream.Write(croppedBytes);
            }
            catch (Java.Lang.Exception)
            {
                // Any Java write error surfaces as an IllegalArgumentException and the original
                // cause is not kept.
                throw new IllegalArgumentException();
            }
            finally
            {
                // Closed on every path, including after a failed write.
                outputStream.Close();
            }
        }

        /// <summary>
        /// Android has two classes Bitmap (which we work well with) and BitmapFactory (which we don't work well with)
        /// This converts our Bitmap file into a position-seeked Stream which gets passed into the function above.
        /// </summary>
        public static void SaveImage(Bitmap bitmap, string fileSuffix)
        {
            using var outputStream = new MemoryStream();
            // Encoded as JPEG at quality 100, as the target name ends in .jpg.
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, outputStream);
            outputStream.Seek(0, System.IO.SeekOrigin.Begin);
            SaveImage(outputStream.ToArray(), fileSuffix);
        }
    }
}
