using System;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// Event args for CaptureStarted events.
    /// </summary>
    public class VideoLensCaptureStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the camera orientation used for capture.
        /// </summary>
        public CameraOrientation Orientation { get; set; }
    }
}
