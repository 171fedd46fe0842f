namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Used for generating filenames.
    /// </summary>
    public interface IFilenameGenerator
    {
        /// <summary>
        /// Each call produces a fresh set of names for one capture.
        /// </summary>
        string GenerateVideoFilename();

        ProFilenames GenerateMagicFilenames();
        ProFilenames GenerateProFilenames(); 
        ProFilenames GenerateRawFilenames();

        SmartFilenames GenerateSmartFilenames();
    }
}
