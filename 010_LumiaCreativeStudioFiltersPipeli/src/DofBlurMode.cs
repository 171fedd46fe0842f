namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// The depth-of-field background blur: off, at an automatic level, or at the level chosen.
    /// </summary>
    public enum DofBlurMode
    {
        Off,
        BlurAuto,
        Blur,
    }
}
