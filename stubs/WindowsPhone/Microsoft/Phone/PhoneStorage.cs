// Stand-in for the phone's storage (its folders): folders under the directory named by PHONE_STORAGE.
using System;
using System.IO;

namespace Microsoft.Phone
{
    /// <summary>
    /// The phone's folders: PHONE_STORAGE (default ./phone-storage) and the folders under it.
    /// </summary>
    internal static class PhoneStorage
    {
        /// <summary>
        /// The full path of the phone's folder at path under PHONE_STORAGE, made on first use.
        /// </summary>
        public static string Folder(string path)
        {
            string root = Environment.GetEnvironmentVariable("PHONE_STORAGE");
            string folder = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(root) ? "phone-storage" : root, path));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
