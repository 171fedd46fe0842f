// Stand-in for the phone's known folders (Windows.Storage): folders under the directory named by PHONE_STORAGE.
using System;
using System.IO;

namespace Windows.Storage
{
    public static class KnownFolders
    {
        /// <summary>
        /// PHONE_STORAGE/Pictures/Camera Roll (PHONE_STORAGE defaults to ./phone-storage), made on first use.
        /// </summary>
        public static StorageFolder CameraRoll
        {
            get { return PhoneFolder(Path.Combine("Pictures", "Camera Roll")); }
        }

        /// <summary>
        /// PHONE_STORAGE/Pictures, made on first use.
        /// </summary>
        public static StorageFolder PicturesLibrary
        {
            get { return PhoneFolder("Pictures"); }
        }

        /// <summary>
        /// PHONE_STORAGE/Pictures/Saved Pictures, made on first use.
        /// </summary>
        public static StorageFolder SavedPictures
        {
            get { return PhoneFolder(Path.Combine("Pictures", "Saved Pictures")); }
        }

        /// <summary>
        /// The phone's folder of that path under PHONE_STORAGE, made on first use.
        /// </summary>
        internal static StorageFolder PhoneFolder(string path)
        {
            var root = Environment.GetEnvironmentVariable("PHONE_STORAGE");
            path = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(root) ? "phone-storage" : root, path));
            Directory.CreateDirectory(path);
            return new StorageFolder(path);
        }
    }
}
