using System.IO;
using System.IO.Compression;

namespace Lumia.Metadata
{
    /// <summary>
    /// Packs the edit masks (one byte a pixel, mostly runs of the same value) small enough to ride
    /// in a JPEG segment or the app's settings.
    /// </summary>
    public static class CompressionHelper
    {
        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using (var deflate = new DeflateStream(output, CompressionLevel.Optimal))
                {
                    deflate.Write(data, 0, data.Length);
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// The data Compress packed, or null when there is none or it is not such data.
        /// </summary>
        public static byte[] SafeUncompress(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            try
            {
                using (var input = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                using (var output = new MemoryStream())
                {
                    input.CopyTo(output);
                    return output.ToArray();
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }
    }
}
