namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Landscape comes first, so it is the default (zero) value.
    /// </summary>
    public enum ImageOrientation
    {
        Landscape,
        Portrait,
    }
}
