namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// The plain blur: none, a band kept sharp (tilt-shift) or a circle kept sharp; the names are
    /// kept in the saved edit settings.
    /// </summary>
    public enum BlurEffectType
    {
        NoBlur,
        LinearBlur,
        RadialBlur,
    }
}
