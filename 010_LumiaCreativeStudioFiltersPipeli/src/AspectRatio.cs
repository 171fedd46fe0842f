namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// The standard aspect ratios a picture is framed to, and the picture's own (custom) one.
    /// </summary>
    public enum AspectRatio
    {
        AspectRatio16x9,
        AspectRatio4x3,
        AspectRatio3x2,
        AspectRatio1x1,
        AspectRatioCustom,
    }
}
