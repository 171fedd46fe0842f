using System;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Lenses.Video
{
    /// <summary>
    /// Event args for <see cref="VideoLens.CaptureStarted"/> event.
    /// </summary>
    public class VideoLensCaptureStartedEventArgs:EventArgs
    {
        /// <summary>
        /// Lens orientation compared to camera orientation.
        /// </summary>
        public CameraOrientation Orientation
        {
            // Set by the video lens to describe how its frames are rotated relative to the camera.
            get;
            set;
        }
    }
}
