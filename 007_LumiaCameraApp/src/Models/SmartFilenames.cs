namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Names for a smart capture: low resolution image and archive.
    /// </summary>
    public struct SmartFilenames
    {
        public string LowResFilename;
        public string ArchiveFilename;

    }
}
