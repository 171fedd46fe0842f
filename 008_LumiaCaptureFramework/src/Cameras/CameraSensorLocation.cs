namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Which side of the phone a camera sensor faces.
    /// </summary>
    public enum CameraSensorLocation
    {
        Back,
        Front,
    }
}
