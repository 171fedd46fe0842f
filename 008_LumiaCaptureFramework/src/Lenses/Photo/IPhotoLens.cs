using System;

namespace Lumia.CaptureFramework.Lenses.Photo
{
    /// <summary>
    /// The IPhotoLens interface is used to capture continuous photo resolution images using either normal or rich shooting modes.
    /// </summary>
    public interface IPhotoLens : ILens
    {
        /// <summary>
        /// Raised when the photo is captured.
        /// </summary>
        event EventHandler<Frame> FrameCaptured;

        /// <summary>
        /// Raised when the thumbnail photo is captured (thumbnail has to be enabled).
        /// </summary>
        event EventHandler<Frame> ThumbnailCaptured;

        /// <summary>
        /// Sets whether thumbnail capture mode is enabled or not.
        /// </summary>
        bool ThumbnailCaptureEnabled { get; set; }
    }
}
