// Stand-in for the phone's media library (Microsoft.Xna.Framework.Media.MediaLibrary): the pictures under PHONE_STORAGE/Pictures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Phone;

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>
    /// The phone's pictures: the JPEG and PNG files in PHONE_STORAGE/Pictures and in the folders
    /// under it (the camera roll is Pictures/Camera Roll, the saved pictures Pictures/Saved Pictures);
    /// a picture's high-resolution sidecar (a__highres.jpg) is none of its own.
    /// A picture's token is its path under Pictures, with '/' between folders, escaped as URI data
    /// (Camera Roll/a.jpg is Camera%20Roll%2Fa.jpg).
    /// </summary>
    public sealed class MediaLibrary : IDisposable
    {
        private const string HighResSuffix = "__highres.jpg";

        private static readonly string[] s_pictureExtensions = { ".jpg", ".jpeg", ".png" };

        private bool m_disposed;

        /// <summary>
        /// The pictures as the folder holds them now, newest first.
        /// </summary>
        public PictureCollection Pictures
        {
            get
            {
                CheckDisposed();
                string folder = PicturesFolder;
                var pictures = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                    .Where(IsPictureFile)
                    .Select(path => new Picture(path))
                    .OrderByDescending(picture => picture.Date)
                    .ThenBy(picture => picture.FilePath, StringComparer.Ordinal)
                    .ToList();
                return new PictureCollection(pictures);
            }
        }

        /// <summary>
        /// The picture whose token this is (escaped or not); null when no picture of the library
        /// has it.
        /// </summary>
        public Picture GetPictureFromToken(string token)
        {
            CheckDisposed();
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            string path = FindPicture(Uri.UnescapeDataString(token)) ?? FindPicture(token);
            return path == null ? null : new Picture(path);
        }

        public void Dispose()
        {
            m_disposed = true;
        }

        /// <summary>
        /// PHONE_STORAGE/Pictures, made on first use.
        /// </summary>
        internal static string PicturesFolder
        {
            get { return PhoneStorage.Folder("Pictures"); }
        }

        /// <summary>
        /// The token of the picture at path (a file under Pictures), for a launch URI's FileId.
        /// </summary>
        internal static string GetToken(string path)
        {
            string relative = Path.GetRelativePath(PicturesFolder, Path.GetFullPath(path));
            return Uri.EscapeDataString(relative.Replace(Path.DirectorySeparatorChar, '/'));
        }

        /// <summary>
        /// The full path of the picture file at relative (a path under Pictures); null when there
        /// is none or relative leads out of Pictures.
        /// </summary>
        private static string FindPicture(string relative)
        {
            string folder = PicturesFolder;
            string path = Path.GetFullPath(Path.Combine(folder, relative.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar)));
            bool inFolder = path.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal);
            return inFolder && IsPictureFile(path) && File.Exists(path) ? path : null;
        }

        private static bool IsPictureFile(string path)
        {
            string extension = Path.GetExtension(path);
            return s_pictureExtensions.Any(picture => string.Equals(extension, picture, StringComparison.OrdinalIgnoreCase))
                && !path.EndsWith(HighResSuffix, StringComparison.OrdinalIgnoreCase);
        }

        private void CheckDisposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(nameof(MediaLibrary));
            }
        }
    }
}
