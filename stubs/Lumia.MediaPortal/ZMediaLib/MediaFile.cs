// Stand-in for the phone's media library (Lumia.MediaPortal.ZMediaLib): one media file as the library read it.
using System;
using System.IO;
using Lumia.MediaPortal.Base;
using Lumia.MediaPortal.Base.Media;

namespace Lumia.MediaPortal.ZMediaLib
{
    /// <summary>
    /// A media file with its date, size and orientation as read from the file, and its id and
    /// capture app as kept in the library's index.
    /// </summary>
    internal sealed class MediaFile : IMediaFile
    {
        private Guid m_captureAppId;

        private MediaFile(string filePath, DateTimeOffset dateCreated, Guid uniqueId, Guid captureAppId,
            MediaOrientation orientation, MediaDimensions dimensions)
        {
            FilePath = filePath;
            DateCreated = dateCreated;
            UniqueId = uniqueId;
            m_captureAppId = captureAppId;
            Orientation = orientation;
            Dimensions = dimensions;
        }

        /// <summary>
        /// Reads the file at filePath (a full path) for the library's entry; throws IOException
        /// when the file is gone.
        /// </summary>
        public static MediaFile Read(string filePath, MediaLibraryIndex.Entry entry)
        {
            var info = new FileInfo(filePath);
            if (!info.Exists)
            {
                throw new FileNotFoundException("No such media file.", filePath);
            }

            // A copy keeps its old write time but gets a new creation time: the earlier is when
            // the picture was made.
            DateTime created = info.CreationTime < info.LastWriteTime ? info.CreationTime : info.LastWriteTime;

            MediaDimensions dimensions;
            MediaOrientation orientation;
            MediaReader.ReadHeader(filePath, out dimensions, out orientation);

            return new MediaFile(filePath, new DateTimeOffset(created), entry.UniqueId, entry.CaptureAppId, orientation, dimensions);
        }

        public string FilePath { get; }

        public DateTimeOffset DateCreated { get; }

        public Guid CaptureAppId
        {
            get
            {
                return m_captureAppId;
            }
            set
            {
                MediaLibraryIndex.SetCaptureAppId(Path.GetFileName(FilePath), UniqueId, value);
                m_captureAppId = value;
            }
        }

        public Guid UniqueId { get; }

        public MediaOrientation Orientation { get; }

        public MediaDimensions Dimensions { get; }

        /// <summary>
        /// The thumbnail in PHONE_STORAGE/MediaLibrary/Thumbnails, made when it is missing or older
        /// than the file; the file itself when its picture cannot be read (a video that is no
        /// motion-JPEG stream, a damaged picture).
        /// </summary>
        public string ThumbnailLargePath
        {
            get
            {
                string thumbnailPath = MediaLibraryIndex.ThumbnailPath(UniqueId);
                bool current = File.Exists(thumbnailPath)
                    && File.GetLastWriteTimeUtc(thumbnailPath) >= File.GetLastWriteTimeUtc(FilePath);
                if (current || MediaReader.WriteThumbnail(FilePath, thumbnailPath))
                {
                    return thumbnailPath;
                }
                return FilePath;
            }
        }
    }
}
