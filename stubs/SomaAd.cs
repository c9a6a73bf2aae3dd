// Stand-in for the SOMA ad SDK (SOMAWP7): no ad server is reached. GetAd serves the image
// file that the setting SOMA_AD_IMAGE names, copied into the application's isolated store,
// with the link that SOMA_AD_URI names. Without that file no ad is served.
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace SOMAWP7
{
    public class SomaAd : IDisposable
    {
        public int Adspace;
        public int Pub;
        public int AdSpaceHeight;
        public int AdSpaceWidth;
        public string Status;
        public string AdImageFileName;
        public bool ImageOK;
        public string Uri;

        public void GetAd()
        {
            string image = Environment.GetEnvironmentVariable("SOMA_AD_IMAGE");
            if (string.IsNullOrEmpty(image) || !File.Exists(image))
            {
                Status = "error";
                return;
            }

            // copy the ad's image into the store that the game reads it from
            string fileName = Path.GetFileName(image);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (IsolatedStorageFileStream target = store.CreateFile(fileName))
            using (FileStream source = File.OpenRead(image))
            {
                source.CopyTo(target);
            }

            AdImageFileName = fileName;
            ImageOK = true;
            Uri = Environment.GetEnvironmentVariable("SOMA_AD_URI");
            Status = "success";
        }

        public void Dispose()
        {
        }
    }
}
