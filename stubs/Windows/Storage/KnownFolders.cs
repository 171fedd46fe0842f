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
            get
            {
                var root = Environment.GetEnvironmentVariable("PHONE_STORAGE");
                var path = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(root) ? "phone-storage" : root, "Pictures", "Camera Roll"));
                Directory.CreateDirectory(path);
                return new StorageFolder(path);
            }
        }
    }
}
