namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Focus mode: auto, continuous (CAF), a single sweep, or a manual distance.
    /// </summary>
    public enum CameraFocusMode
    {
        Auto,
        CAF,
        Sweep,
        Manual,
    }
}
