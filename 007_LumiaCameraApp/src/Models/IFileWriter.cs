using Windows.Storage.Streams;
using System.Threading.Tasks;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// File writing utility.
    /// </summary>
    public interface IFileWriter
    {
        /// <summary>
        /// Write the contents of a stream to file.
        /// </summary>
        /// <param name="stream">Stream to write.</param>
        /// <param name="filename">File name to write to.</param>
        /// <returns>Awaitable task.</returns>
        Task WriteAsync(IRandomAccessStream stream, string filename);
    }
}
