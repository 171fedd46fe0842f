using System;
using Lumia.CaptureFramework.Cameras;
using Windows.Foundation;

namespace Lumia.CaptureFramework.Voodoo
{
    /// <summary>
    /// The IFaceRegionsTracker interface is used to capture continuous photo resolution face regions.
    /// </summary>
    public interface IFaceRegionsTracker
    {
        /// <summary>
        /// Raised when the face regions are detected.
        /// </summary>
        event EventHandler<Rect[]> RegionsDetected;

        /// <summary>
        /// Gets value indicating if Tracker has been started.
        /// </summary>
        bool IsStarted { get; }

        /// <summary>
        /// Opens tracker against this camera. Starts tracking viewfinder frames and detecting face regions. 
        /// </summary>
        /// <param name="camera">Camera instance.</param>
        void Start(ICamera camera);

        /// <summary>
        /// Closes the tracker by releasing camera reference.
        /// </summary>
        void Stop();
    }
}
