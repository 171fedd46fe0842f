namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Focus state of the camera, one for each state the device reports.
    /// </summary>
    public enum CameraFocusState
    {
        Uninitialized,
        Lost,
        Searching,
        Focused,
        Failed,
    }
}
