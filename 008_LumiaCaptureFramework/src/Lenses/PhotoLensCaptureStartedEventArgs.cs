using System;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// Event args for CaptureStarted events.
    /// </summary>
    public class PhotoLensCaptureStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the sensor location that started capture. Only non-hybrid locations (Front, Back) are allowed.
        /// </summary>
        public CameraSensorLocation CameraSensorLocation { get; set; }

        /// <summary>
        /// Gets or sets the camera orientation used for capture.
        /// </summary>
        public CameraOrientation Orientation { get; set; }
    }
}
