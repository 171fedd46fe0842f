// Stand-in for the imaging library's enums and small types (Lumia.Imaging).
using Windows.Foundation;

namespace Lumia.Imaging
{
    /// <summary>
    /// How a bitmap holds a pixel: the name gives its bytes in memory order; 4 bytes each (read as
    /// a little-endian uint where a value is shown), but 1 for Gray8.
    /// </summary>
    public enum ColorMode
    {
        /// <summary>0xAARRGGBB: bytes blue, green, red, alpha.</summary>
        Bgra8888,
        /// <summary>0xAAYYUUVV: bytes V, U, Y, alpha (full-range YCbCr).</summary>
        Ayuv4444,
        /// <summary>0xBBGGRRAA: bytes alpha, red, green, blue.</summary>
        Argb8888,
        /// <summary>One byte, the luma (0.299 R + 0.587 G + 0.114 B); opaque.</summary>
        Gray8,
        /// <summary>As Bgra8888, with blue, green and red premultiplied by alpha.</summary>
        Pbgra32,
    }

    public enum ImageFormat
    {
        /// <summary>The format is found from the data.</summary>
        Undefined,
    }

    public enum OutputOption
    {
        /// <summary>The image is scaled to fill the bitmap.</summary>
        Stretch,
    }

    public enum AnimationFrameDithering
    {
        None,
    }

    public sealed class ImageProviderInfo
    {
        internal ImageProviderInfo(Size imageSize)
        {
            ImageSize = imageSize;
        }

        public Size ImageSize { get; }
    }

    /// <summary>
    /// One rendering of a pipeline, passed to each provider and filter it locks.
    /// </summary>
    public sealed class RenderRequest
    {
        internal RenderRequest()
        {
        }
    }

    /// <summary>
    /// Pixels around a block that a custom filter gets with it.
    /// </summary>
    public struct Margins
    {
        public uint Left;
        public uint Top;
        public uint Right;
        public uint Bottom;
    }
}
