namespace Lumia.CameraApp.LensViewModels
{
    /// <summary>
    /// Current state of the view model.
    /// </summary>
    public enum LensViewModelState
    {
        /// <summary>
        /// Unloaded is zero, so a default value means nothing is loaded.
        /// </summary>
        Unloaded = 0,

        Loading,

        /// <summary>
        /// Idle.
        /// </summary>
        Idle,

        /// <summary>
        /// Capture is ongoing.
        /// </summary>
        CaptureOngoing,

        /// <summary>
        /// Stalling.
        /// </summary>
        CaptureStalling,

        /// <summary>
        /// Resources are being released; Unloaded follows.
        /// </summary>
        Unloading
    }
}
