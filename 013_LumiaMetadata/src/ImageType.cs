namespace Lumia.Metadata
{
    /// <summary>
    /// GetImageFileTypeFromStream returns only JPEG or UNKNOWN, never PNG.
    /// </summary>
    public enum ImageType
    {
        JPEG,
        PNG,
        UNKNOWN,
    }
}
