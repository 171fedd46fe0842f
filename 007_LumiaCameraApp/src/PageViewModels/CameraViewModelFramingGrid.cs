namespace Lumia.CameraApp.PageViewModels
{
    /// <summary>
    /// Framing grid setting
    /// </summary>
    public enum CameraViewModelFramingGrid
    {
        /// <summary>
        /// Values are stored as integers in settings, so keep the numbers.
        /// </summary>
        Off = 0,
        RuleOfThirds = 1,
        GoldenRatio = 2,
        Crosshairs = 3,
        Square = 4
    }
}
