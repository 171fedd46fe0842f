namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// Which manual slider is open; None is zero, All opens every slider.
    /// </summary>
    public enum OpenedSlider
    {
        None = 0,
        WhiteBalance,
        FocusDistance,
        ISO,
        ExposureTime,
        ExposureCompensation,
        All
    }
}
