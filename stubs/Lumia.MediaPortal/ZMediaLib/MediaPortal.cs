// Stand-in for the phone's media library (Lumia.MediaPortal.ZMediaLib): the camera roll folder's pictures and videos.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lumia.MediaPortal.Base;
using Windows.Storage;

namespace Lumia.MediaPortal.ZMediaLib
{
    /// <summary>
    /// The library over PHONE_STORAGE/Pictures/Camera Roll. Its media files are the folder's .jpg,
    /// .png, .gif and .mp4 files; a sidecar of a picture (a__highres.jpg, a.nar, a.mp4.thm,
    /// a.mp4.tnl, a__highres.DNG) is none of its own. What it keeps about each file (id, capture
    /// app, thumbnail) is under PHONE_STORAGE/MediaLibrary.
    /// </summary>
    public class MediaPortal : IMediaPortal
    {
        private static readonly string[] MediaExtensions = { ".jpg", ".png", ".gif", ".mp4" };
        private const string HighResSuffix = "__highres.jpg";

        private readonly List<IMediaFile> m_mediaFileList = new List<IMediaFile>();

        /// <summary>
        /// The same list object for the portal's life; each read replaces its contents.
        /// </summary>
        public IList<IMediaFile> MediaFileList
        {
            get { return m_mediaFileList; }
        }

        /// <summary>
        /// Fills MediaFileList with the camera roll's media files, oldest first by date created
        /// (files created at the same time by name). Files gone from the folder since the last read
        /// are dropped from the library, with their thumbnails.
        /// </summary>
        public async Task GetCameraRollFilesAsync()
        {
            List<IMediaFile> files = await Task.Run(() => ReadCameraRoll());
            m_mediaFileList.Clear();
            m_mediaFileList.AddRange(files);
        }

        public IMediaFile GetMediaFileByFilePath(string filePath)
        {
            if (!IsMediaFile(filePath))
            {
                return null;
            }

            string fullPath = Path.GetFullPath(filePath);
            try
            {
                MediaLibraryIndex.Entry entry = MediaLibraryIndex.GetOrAdd(Path.GetFileName(fullPath));
                return MediaFile.Read(fullPath, entry);
            }
            catch (IOException)
            {
                // Removed while it was being read.
                return null;
            }
        }

        /// <summary>
        /// Deletes a media file of the library, its thumbnail and what the library kept about it.
        /// False, with nothing done, when filePath is no media file of the library or cannot be
        /// deleted. MediaFileList is left as it is.
        /// </summary>
        internal bool RemoveMediaFile(string filePath)
        {
            if (!IsMediaFile(filePath))
            {
                return false;
            }

            string fullPath = Path.GetFullPath(filePath);
            try
            {
                File.Delete(fullPath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }

            MediaLibraryIndex.Remove(Path.GetFileName(fullPath));
            return true;
        }

        /// <summary>
        /// Whether filePath names an existing media file directly in the camera roll folder.
        /// </summary>
        private static bool IsMediaFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            string fullPath = Path.GetFullPath(filePath);
            return string.Equals(Path.GetDirectoryName(fullPath), CameraRollPath, StringComparison.Ordinal)
                && IsMediaFileName(Path.GetFileName(fullPath))
                && File.Exists(fullPath);
        }

        private static bool IsMediaFileName(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            return MediaExtensions.Any(mediaExtension => string.Equals(extension, mediaExtension, StringComparison.OrdinalIgnoreCase))
                && !fileName.EndsWith(HighResSuffix, StringComparison.OrdinalIgnoreCase);
        }

        private static string CameraRollPath
        {
            get { return Path.TrimEndingDirectorySeparator(KnownFolders.CameraRoll.Path); }
        }

        private static List<IMediaFile> ReadCameraRoll()
        {
            string folder = CameraRollPath;
            List<string> fileNames = Directory.EnumerateFiles(folder)
                .Select(path => Path.GetFileName(path))
                .Where(IsMediaFileName)
                .ToList();

            Dictionary<string, MediaLibraryIndex.Entry> entries = MediaLibraryIndex.Update(folder, fileNames);

            var files = new List<MediaFile>();
            foreach (string fileName in fileNames)
            {
                try
                {
                    files.Add(MediaFile.Read(Path.Combine(folder, fileName), entries[fileName]));
                }
                catch (IOException)
                {
                    // Removed while the folder was being read.
                }
            }

            return files
                .OrderBy(file => file.DateCreated)
                .ThenBy(file => Path.GetFileName(file.FilePath), StringComparer.Ordinal)
                .ToList<IMediaFile>();
        }
    }
}
