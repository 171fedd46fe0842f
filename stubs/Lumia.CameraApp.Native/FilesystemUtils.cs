// Stand-in for the camera app's native file access (Lumia.CameraApp.Native): the machine's files, and the media library for removing a media file.
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage.Streams;

namespace Lumia.CameraApp.Native
{
    public static class FilesystemUtils
    {
        public static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// Throws FileNotFoundException when there is no such file.
        /// </summary>
        public static DateTimeOffset GetLastWriteTime(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("No such file.", filePath);
            }
            return new DateTimeOffset(File.GetLastWriteTime(filePath));
        }

        /// <summary>
        /// The whole file.
        /// </summary>
        public static IBuffer ReadFile(string filePath)
        {
            return File.ReadAllBytes(filePath).AsBuffer();
        }

        /// <summary>
        /// The bytes free to the user on the drive holding folder (or, when folder does not exist
        /// yet, its nearest existing parent).
        /// </summary>
        public static ulong GetFreeDiskSpace(string folder)
        {
            string path = Path.GetFullPath(folder);
            while (!Directory.Exists(path) && Path.GetDirectoryName(path) != null)
            {
                path = Path.GetDirectoryName(path);
            }
            return (ulong)new DriveInfo(path).AvailableFreeSpace;
        }

        /// <summary>
        /// Deletes a media file through the media library, so its thumbnail and what the library
        /// kept about it go too; false, with nothing done, when filePath is no media file of the
        /// library (the caller then deletes the file itself).
        /// </summary>
        public static bool RemoveMediaFile(string filePath)
        {
            // Written in full: inside namespace Lumia, MediaPortal alone names the namespace.
            return new Lumia.MediaPortal.ZMediaLib.MediaPortal().RemoveMediaFile(filePath);
        }
    }
}
