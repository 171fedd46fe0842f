// Stand-in for the phone's media library (Lumia.MediaPortal.Base): one picture or video of the camera roll.
using System;
using Lumia.MediaPortal.Base.Media;

namespace Lumia.MediaPortal.Base
{
    /// <summary>
    /// A picture or video of the camera roll and what the library keeps about it.
    /// </summary>
    public interface IMediaFile
    {
        string FilePath { get; }

        DateTimeOffset DateCreated { get; }

        /// <summary>
        /// The app that captured the file; Guid.Empty when unknown. Setting it keeps it in the
        /// library.
        /// </summary>
        Guid CaptureAppId { get; set; }

        /// <summary>
        /// The library's id of the file, the same for as long as the file is in the library.
        /// </summary>
        Guid UniqueId { get; }

        MediaOrientation Orientation { get; }

        MediaDimensions Dimensions { get; }

        /// <summary>
        /// A scaled-down JPEG of the file's picture, made on first use; the file itself when its
        /// picture cannot be read.
        /// </summary>
        string ThumbnailLargePath { get; }
    }
}
