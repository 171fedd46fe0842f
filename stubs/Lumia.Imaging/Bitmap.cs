// Stand-in for the imaging library's bitmap (Lumia.Imaging.Bitmap): pixels in a buffer, in its colour mode.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.Imaging
{
    public sealed class Bitmap : IReadableBitmap
    {
        private readonly IBuffer m_pixels;
        private readonly uint m_scanlineByteSize;

        /// <summary>
        /// A bitmap over the caller's buffer: rendering into it writes the buffer.
        /// </summary>
        public Bitmap(Size size, ColorMode colorMode, uint scanlineByteSize, IBuffer pixels)
        {
            Size = size;
            ColorMode = colorMode;
            m_scanlineByteSize = scanlineByteSize;
            m_pixels = pixels;
        }

        /// <summary>
        /// A bitmap with a buffer of its own, rows without padding.
        /// </summary>
        internal Bitmap(Size size, ColorMode colorMode)
            : this(size, colorMode, (uint)size.Width * 4, NewBuffer((uint)((int)size.Width * (int)size.Height * 4)))
        {
        }

        private static IBuffer NewBuffer(uint length)
        {
            return new byte[length].AsBuffer();
        }

        internal Size Size { get; }

        public Size Dimensions
        {
            get { return Size; }
        }

        /// <summary>
        /// The pixel buffer, one plane: rows of the scanline size.
        /// </summary>
        public PlaneBuffer[] Buffers
        {
            get { return new[] { new PlaneBuffer(m_pixels) }; }
        }

        internal ColorMode ColorMode { get; }

        internal int Width
        {
            get { return (int)Size.Width; }
        }

        internal int Height
        {
            get { return (int)Size.Height; }
        }

        /// <summary>
        /// The pixels as 0xAARRGGBB.
        /// </summary>
        internal BgraImage ReadPixels()
        {
            byte[] bytes = m_pixels.ToArray();
            var image = new BgraImage(Width, Height);
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    uint value = BitConverter.ToUInt32(bytes, (int)(y * m_scanlineByteSize) + x * 4);
                    image.Pixels[y * Width + x] = ColorConversion.ToBgra(value, ColorMode);
                }
            }
            return image;
        }

        /// <summary>
        /// Writes the image, scaled to this bitmap's size, into the buffer.
        /// </summary>
        internal void WritePixels(BgraImage image)
        {
            BgraImage scaled = image.ScaledTo(Width, Height);
            var bytes = new byte[Height == 0 ? 0 : (Height - 1) * m_scanlineByteSize + Width * 4];
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    uint value = ColorConversion.FromBgra(scaled.Pixels[y * Width + x], ColorMode);
                    BitConverter.TryWriteBytes(new Span<byte>(bytes, (int)(y * m_scanlineByteSize) + x * 4, 4), value);
                }
            }
            bytes.CopyTo(m_pixels);
        }
    }

    /// <summary>
    /// A plane of a bitmap's pixels.
    /// </summary>
    public sealed class PlaneBuffer
    {
        internal PlaneBuffer(IBuffer buffer)
        {
            Buffer = buffer;
        }

        public IBuffer Buffer { get; }
    }

    /// <summary>
    /// Pixels as 0xAARRGGBB, row after row: the form images take between the stand-in's parts.
    /// </summary>
    internal sealed class BgraImage
    {
        public BgraImage(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new uint[width * height];
        }

        public int Width { get; }

        public int Height { get; }

        public uint[] Pixels { get; }

        public Size Size
        {
            get { return new Size(Width, Height); }
        }

        /// <summary>
        /// Reads pixels from little-endian bytes, 4 a pixel.
        /// </summary>
        public static BgraImage FromBytes(int width, int height, byte[] bytes)
        {
            var image = new BgraImage(width, height);
            System.Buffer.BlockCopy(bytes, 0, image.Pixels, 0, image.Pixels.Length * 4);
            return image;
        }

        public byte[] ToBytes()
        {
            var bytes = new byte[Pixels.Length * 4];
            System.Buffer.BlockCopy(Pixels, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// The image stretched to the given size, nearest pixel; itself where the size is the same.
        /// </summary>
        public BgraImage ScaledTo(int width, int height)
        {
            if (width == Width && height == Height)
            {
                return this;
            }
            var scaled = new BgraImage(width, height);
            for (int y = 0; y < height; y++)
            {
                int sourceY = y * Height / height;
                for (int x = 0; x < width; x++)
                {
                    scaled.Pixels[y * width + x] = Pixels[sourceY * Width + x * Width / width];
                }
            }
            return scaled;
        }
    }

    /// <summary>
    /// Converts a pixel between 0xAARRGGBB and a colour mode.
    /// </summary>
    internal static class ColorConversion
    {
        public static uint FromBgra(uint bgra, ColorMode colorMode)
        {
            switch (colorMode)
            {
                case ColorMode.Bgra8888:
                    return bgra;
                case ColorMode.Ayuv4444:
                    double r = (bgra >> 16) & 0xff, g = (bgra >> 8) & 0xff, b = bgra & 0xff;
                    uint yy = Clamp(0.299 * r + 0.587 * g + 0.114 * b);
                    uint u = Clamp(-0.168736 * r - 0.331264 * g + 0.5 * b + 128);
                    uint v = Clamp(0.5 * r - 0.418688 * g - 0.081312 * b + 128);
                    return (bgra & 0xff000000) | (yy << 16) | (u << 8) | v;
                default:
                    throw new NotSupportedException("Colour mode not supported: " + colorMode);
            }
        }

        public static uint ToBgra(uint value, ColorMode colorMode)
        {
            switch (colorMode)
            {
                case ColorMode.Bgra8888:
                    return value;
                case ColorMode.Ayuv4444:
                    double yy = (value >> 16) & 0xff, u = ((value >> 8) & 0xff) - 128.0, v = (value & 0xff) - 128.0;
                    uint r = Clamp(yy + 1.402 * v);
                    uint g = Clamp(yy - 0.344136 * u - 0.714136 * v);
                    uint b = Clamp(yy + 1.772 * u);
                    return (value & 0xff000000) | (r << 16) | (g << 8) | b;
                default:
                    throw new NotSupportedException("Colour mode not supported: " + colorMode);
            }
        }

        private static uint Clamp(double value)
        {
            return (uint)Math.Max(0, Math.Min(255, Math.Round(value)));
        }
    }
}
