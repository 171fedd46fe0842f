using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;

namespace Lumia.MagicEdit.Utils
{
    /// <summary>
    /// Path helpers shared by the blend screens for locating the saved JPEG, its full-resolution
    /// cropped copy and the settings container.
    /// </summary>
    public static class FileUtils
    {
        public const string JpegExtension = "jpg";
        public const string NarExtension  = "nar";
        public const string HighResSuffix = "__highres";

        /// <summary>
        /// Example: "\\Pictures\\shot.jpg" becomes "\\Pictures\\shot__highres.jpg"; the extension
        /// is always replaced with "jpg".
        /// </summary>
        public static string HighResPath(string path)
        {
            return Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + HighResSuffix + "." + JpegExtension);
        }

        /// <summary>
        /// Any failure to open the file, not only absence, is reported as false.
        /// </summary>
        public static async Task<bool> FileExists(string filePath)
        {
            try
            {
                await StorageFile.GetFileFromPathAsync(filePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

    }

}
