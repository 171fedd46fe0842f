namespace Lumia.Metadata
{
    /// <summary>
    /// MasterFile is opened only through GetMetadataInstanceForMasterFile, which always uses JPEG.
    /// </summary>
    public enum FileType
    {
        MasterFile,
        Normal,
    }
}
