namespace Lumia.MagicEdit.Models
{
    /// <summary>
    /// What a frame of a capture is. The names are the frame properties that the capture file
    /// stores, read back by name.
    /// </summary>
    public enum ImageType
    {
        Unknown,
        Original,
        Natural,
        Artistic,
        NoFlash,
        Flash,
        FlashNoFlash,
        LongExposure,
        ShortExposure,
        Custom,
    }
}
