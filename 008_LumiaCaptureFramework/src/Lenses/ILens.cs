using System;
using System.Threading.Tasks;

namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// Base contract shared by photo and video lenses, each bound to one ICamera. InitializeAsync
    /// must run before StartCapturingAsync. CaptureStarting, CaptureStarted and CaptureStopped fire
    /// in that order for each capture. StopCapturingAsync matters for video capture. After
    /// UnloadAsync, call InitializeAsync again before capturing.
    /// </summary>
    public interface ILens : IDisposable
    {
        /// <summary>
        /// Raised before the capture takes place.
        /// </summary>
        event EventHandler CaptureStarting;

        /// <summary>
        /// Raised after the last frame is actually captured. 
        /// </summary>
        event EventHandler CaptureStarted;

        /// <summary>
        /// Raised after the capture is completely stopped and the camera is back to preview state.
        /// </summary>
        event EventHandler CaptureStopped;

        /// <summary>
        /// Gets the camera associated with this lens instance.
        /// </summary>
        Cameras.ICamera Camera { get; }

        /// <summary>
        /// Gets or sets the capture resolution in pixels.
        /// </summary>
        Cameras.Resolution CaptureResolution { get; set; }

        /// <summary>
        /// Initializes the lens and associated camera instance.
        /// </summary>
        Task InitializeAsync();

        /// <summary>
        /// Takes a picture or a video, depending on the current lens (PhotoLens or VideoLens).
        /// </summary>
        Task StartCapturingAsync();

        /// <summary>
        /// Stops video capture.
        /// </summary>
        Task StopCapturingAsync();

        /// <summary>
        /// Deinitializes this lens instance.
        /// </summary>
        Task UnloadAsync();
    }
}
