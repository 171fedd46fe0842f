namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Clockwise rotation of the device from its natural orientation.
    /// </summary>
    public enum CameraOrientation
    {
        None,
        Clockwise90,
        Clockwise180,
        Clockwise270,
    }
}
