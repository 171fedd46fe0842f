namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Flash mode: decided by the camera, always on, or off.
    /// </summary>
    public enum CameraFlashType
    {
        Auto,
        On,
        Off,
    }
}
