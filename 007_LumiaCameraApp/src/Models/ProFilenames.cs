namespace Lumia.CameraApp.Models
{
    public struct ProFilenames
    {
        /// <summary>
        /// Temp file is written first; the other names are the final outputs.
        /// </summary>
        public string TempFilename;
        public string LowResFilename;
        public string HighResFilename;
        public string RawFilename;
        public string VoodooVideoFilename;
        public string VoodooThumbnailFilename;
        public string ArchiveFilename;

    }
}
