namespace Lumia.CameraApp.Models
{
    public interface IFileReader
    {
        /// <summary>
        /// Returns whether a file exists at the given path.
        /// </summary>
        bool FileExists(string path);
    }
}
