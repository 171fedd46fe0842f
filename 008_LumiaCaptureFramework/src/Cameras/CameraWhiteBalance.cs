namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// White balance preset. The numbers are those of the camera app's white balance setting, so the
    /// two convert by value.
    /// </summary>
    public enum CameraWhiteBalance
    {
        Auto = -1,
        Cloudy = 0,
        Daylight = 1,
        Fluorescent = 2,
        Tungsten = 3,
    }
}
