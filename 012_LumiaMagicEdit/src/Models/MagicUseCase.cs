namespace Lumia.MagicEdit.Models
{
    /// <summary>
    /// The kind of multi-frame capture; the names of the capture file's use cases that are not
    /// mapped explicitly are read back by name.
    /// </summary>
    public enum MagicUseCase
    {
        Unknown,
        LowLight,
        GoodLight,
        LowLightFusion,
        Hdr,
        FlashNoFlash,
    }
}
