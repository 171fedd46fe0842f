namespace Lumia.CameraApp.PageViewModels
{
    /// <summary>
    /// Focus Assist Light setting for a better image contrast (0 same as Flash, 1 Auto, 2 Off)
    /// </summary>
    public enum CameraViewModelFocusAssistLight
    {
        /// <summary>
        /// Values are stored as integers, so keep the existing numbers.
        /// </summary>
        SameAsFlash = 0,
        Auto = 1,
        Off = 2
    }
}
