// Stand-in for the phone's media library (Lumia.MediaPortal.Base): the library's view of the camera roll.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lumia.MediaPortal.Base
{
    /// <summary>
    /// The media files of the camera roll.
    /// </summary>
    public interface IMediaPortal
    {
        /// <summary>
        /// The camera roll's files as last read by GetCameraRollFilesAsync, oldest first; empty
        /// before the first read.
        /// </summary>
        IList<IMediaFile> MediaFileList { get; }

        /// <summary>
        /// Reads the camera roll's files into MediaFileList.
        /// </summary>
        Task GetCameraRollFilesAsync();

        /// <summary>
        /// The media file at filePath as the library sees it now; null when no such file is in
        /// the camera roll.
        /// </summary>
        IMediaFile GetMediaFileByFilePath(string filePath);
    }
}
