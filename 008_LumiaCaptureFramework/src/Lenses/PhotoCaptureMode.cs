namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// Which image outputs one photo capture produces.
    /// </summary>
    public enum PhotoCaptureMode
    {
        LowRes,
        LowResAndHighRes,
        LowResAndDng,
        FullRes,
        FullResAndDng
    }
}
