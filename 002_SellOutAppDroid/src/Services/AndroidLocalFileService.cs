/*
 * Copies an app asset into the local application data folder under the same name, replacing any
 * existing file, so each call resets it to the packaged copy.
 */
using System;
using System.IO;
using Android.App;
using SellOutApp.Core.Services.Interfaces;

namespace SellOutApp.Droid.Services
{
    public class AndroidLocalFileService : ILocalFileService
    {
        private static string LocalStorage => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public void CopyFileFromResources(string filename)
        {
            var dbPath = Path.Combine(LocalStorage, filename);
            if (File.Exists(dbPath))
            {
                File.Delete(dbPath);
            }

            // Only the reader's underlying stream is used, so bytes are copied without text
            // decoding.
            using (var streamReader = new StreamReader(Application.Context.Assets.Open(filename)))
            using (Stream streamWriter = File.Create(dbPath))
            {
                streamReader.BaseStream.CopyTo(streamWriter);
            }
        }
    }
}
