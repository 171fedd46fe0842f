using System;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Lenses.Photo
{
    /// <summary>
    /// Carries the orientation and sensor location at the moment a dual photo lens capture starts.
    /// </summary>
    public class DualPhotoLensCaptureStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Lens orientation.
        /// </summary>
        public CameraOrientation Orientation { get; set; }

        /// <summary>
        /// Lens location.
        /// </summary>
        public CameraSensorLocation CameraSensorLocation { get; set; }
    }
}
