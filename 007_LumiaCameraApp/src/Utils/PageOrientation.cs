namespace Lumia.CameraApp.Utils
{
    /// <summary>
    /// The way the phone is held, as the page sees it.
    /// </summary>
    public enum PageOrientation
    {
        PortraitUp,
        LandscapeLeft,
        LandscapeRight,
    }
}
