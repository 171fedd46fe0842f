namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// Entrance styles come first, then the matching exit styles; None means no animation.
    /// </summary>
    public enum AnimationStyle
    {
        None,
        FadeIn,
        AppearFromTop,
        AppearFromBottom,
        AppearFromLeft,
        AppearFromRight,
        FadeOut,
        DisappearFromTop,
        DisappearFromBottom,
        DisappearFromLeft,
        DisappearFromRight
    }   
}
