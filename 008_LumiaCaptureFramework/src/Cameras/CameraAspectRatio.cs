namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Aspect ratio of a capture resolution.
    /// </summary>
    public enum CameraAspectRatio
    {
        R4By3,
        R16By9,
    }
}
