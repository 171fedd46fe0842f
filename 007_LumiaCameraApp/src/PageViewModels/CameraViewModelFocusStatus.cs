namespace Lumia.CameraApp.PageViewModels
{
    /// <summary>
    /// The status of camera focus.
    /// </summary>
    /// <remarks>Different platforms (along with imaging providers) mean different things for 'focus' phases.</remarks>
    public enum CameraViewModelFocusStatus
    {
        /// <summary>
        /// Unlocked is zero, so a default value means focus is not held.
        /// </summary>
        Unlocked = 0,

        Searching,

        Locked
    }
}
