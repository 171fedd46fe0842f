using System.IO;

namespace Lumia.CreativeStudio.Model
{
    public static class StreamExtensions
    {
        public static void Rewind(this Stream stream)
        {
            // Requires a seekable stream. Otherwise Seek throws NotSupportedException.
            stream.Seek(0, SeekOrigin.Begin);
        }
    }
}
