namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Scene mode presets the camera can be set to.
    /// </summary>
    public enum CameraSceneMode
    {
        Auto,
        Sport,
        Night,
    }
}
