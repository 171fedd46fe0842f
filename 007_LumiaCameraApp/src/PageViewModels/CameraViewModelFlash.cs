namespace Lumia.CameraApp.PageViewModels
{
    /// <summary>
    /// Camera flash mode.
    /// </summary>
    public enum CameraViewModelFlash
    {
        /// <summary>
        /// Flash off.
        /// </summary>
        Off = 0,

        /// <summary>
        /// Flash on.
        /// </summary>
        On = 1,

        /// <summary>
        /// Flash auto.
        /// </summary>
        Auto = 2

    }
}
