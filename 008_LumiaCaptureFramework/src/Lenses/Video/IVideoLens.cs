using System;
using Windows.Storage;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Lenses.Video
{
    /// <summary>
    /// The IVideoLens interface is used to capture regular video resolution images to encode a video file.
    /// </summary>
    public interface IVideoLens : ILens
    {
        /// <summary>
        /// Raised when file size is close to being over FAT32 limits.
        /// </summary>
        event EventHandler FileSizeThresholdEvent;

        /// <summary>
        /// Gets or sets the file to store the video.
        /// </summary>
        IStorageFile File { get; set; }

        /// <summary>
        /// Gets or sets the frame rate value of the capture. Note, this is not related to preview frame rate, which is most of the case fixed value of 30fps.
        /// </summary>
        FrameRate FrameRate { get; set; }

        /// <summary>
        /// Gets or sets the video capture setting id of the capture
        /// </summary>
        int CaptureSettingId { get; set; }

        /// <summary>
        /// True if next video should be surround capturing. Always defaults to false.
        /// Might not be supported on non-Qualcomm platforms.
        /// </summary>
        bool SurroundCapture { get; set; }
    }
}
