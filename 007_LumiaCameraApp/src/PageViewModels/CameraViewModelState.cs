namespace Lumia.CameraApp.PageViewModels
{
    /// <summary>
    /// The current state of the camera.
    /// </summary>
    public enum CameraViewModelState
    {
        /// <summary>
        /// Unloaded is zero, so a default value means nothing is loaded.
        /// </summary>
        Unloaded = 0,

        Loading,

        /// <summary>
        /// Loading the lens shown first after the camera loads.
        /// </summary>
        LoadingInitialLens,

        /// <summary>
        /// Idle.
        /// </summary>
        Idle,

        /// <summary>
        /// Capture is starting (i.e. lens is being changed).
        /// </summary>
        CaptureStarting,

        /// <summary>
        /// Capture is ongoing.
        /// </summary>
        CaptureOngoing,

        /// <summary>
        /// Stalling.
        /// </summary>
        CaptureStalling,

        /// <summary>
        /// Lens switching.
        /// </summary>
        SwitchingLens,

        /// <summary>
        ///  Switching to Video_4K mode 
        /// </summary>
        SwitchingTo4kMoment,

        /// <summary>
        ///  Switching from Video_4K mode to other
        /// </summary>
        SwitchingFrom4kMoment,

        /// <summary>
        /// Video 4K capture starting
        /// </summary>
        Moment4kCaptureStarting,

        /// <summary>
        /// Video 4K capture ongoing
        /// </summary>
        Moment4kCaptureOngoing,

        /// <summary>
        /// Moment Burst capture starting
        /// </summary>
        MomentBurstCaptureStarting,

        /// <summary>
        /// Moment Burst capture ongoing
        /// </summary>
        MomentBurstCaptureOngoing,

        /// <summary>
        /// Moment Burst capture stopping
        /// </summary>
        MomentBurstCaptureStopping,

        /// <summary>
        /// Resources are being released; Unloaded follows.
        /// </summary>
        Unloading
    }
}
