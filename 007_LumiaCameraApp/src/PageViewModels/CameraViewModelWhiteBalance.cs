namespace Lumia.CameraApp.PageViewModels
{
    /// <summary>
    /// White balance mode.
    /// </summary>
    public enum CameraViewModelWhiteBalance
    {
        /// <summary>
        /// Automatic white balance.
        /// </summary>
        Auto = -1,

        /// <summary>
        /// Cloudy mode.
        /// </summary>
        Cloudy = 0,

        /// <summary>
        /// Daylight mode.
        /// </summary>
        Daylight = 1,

        /// <summary>
        /// Fluorescent mode.
        /// </summary>
        Fluorescent = 2,

        /// <summary>
        /// Tungsten mode.
        /// </summary>
        Tungsten = 3,
    }

}
