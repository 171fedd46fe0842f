// Stand-in for the imaging library's bitmap (Lumia.Imaging.Bitmap): pixels in a buffer, in its colour mode.
using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.Imaging
{
    public sealed class Bitmap : IReadableBitmap, IDisposable
    {
        private readonly IBuffer m_pixels;
        private readonly uint m_scanlineByteSize;

        /// <summary>
        /// A bitmap over the caller's buffer: rows of the scanline size, rendering into it writes
        /// the buffer.
        /// </summary>
        public Bitmap(Size size, ColorMode colorMode, uint scanlineByteSize, IBuffer pixels)
        {
            Size = size;
            ColorMode = colorMode;
            m_scanlineByteSize = scanlineByteSize;
            m_pixels = pixels;
        }

        /// <summary>
        /// A bitmap with a buffer of its own, cleared, rows without padding.
        /// </summary>
        public Bitmap(Size size, ColorMode colorMode)
            : this(size, colorMode, (uint)((int)size.Width * BytesPerPixel(colorMode)),
                  NewBuffer((uint)((int)size.Width * (int)size.Height * BytesPerPixel(colorMode))))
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
            get { return new[] { new PlaneBuffer(m_pixels, m_scanlineByteSize) }; }
        }

        public ColorMode ColorMode { get; }

        internal int Width
        {
            get { return (int)Size.Width; }
        }

        internal int Height
        {
            get { return (int)Size.Height; }
        }

        private int RowByteSize
        {
            get { return Width * BytesPerPixel(ColorMode); }
        }

        /// <summary>
        /// Copies the other bitmap's pixels into this one: row by row where both have the same
        /// size and colour mode, else converted to this colour mode and scaled to this size.
        /// </summary>
        public void CopyDataFrom(Bitmap bitmap)
        {
            if (bitmap.ColorMode != ColorMode || bitmap.Width != Width || bitmap.Height != Height)
            {
                WritePixels(bitmap.ReadPixels());
                return;
            }
            byte[] source = bitmap.m_pixels.ToArray();
            byte[] target = StartBytes();
            for (int y = 0; y < Height; y++)
            {
                Array.Copy(source, y * bitmap.m_scanlineByteSize, target, y * m_scanlineByteSize, RowByteSize);
            }
            target.CopyTo(m_pixels);
        }

        /// <summary>
        /// The pixels are managed memory, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The bytes a pixel takes in the colour mode.
        /// </summary>
        internal static int BytesPerPixel(ColorMode colorMode)
        {
            return colorMode == ColorMode.Gray8 ? 1 : 4;
        }

        /// <summary>
        /// The pixels as 0xAARRGGBB.
        /// </summary>
        internal BgraImage ReadPixels()
        {
            byte[] bytes = m_pixels.ToArray();
            var image = new BgraImage(Width, Height);
            bool gray = ColorMode == ColorMode.Gray8;
            for (int y = 0; y < Height; y++)
            {
                int row = (int)(y * m_scanlineByteSize);
                for (int x = 0; x < Width; x++)
                {
                    uint value = gray ? bytes[row + x] : BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(bytes, row + x * 4, 4));
                    image.Pixels[y * Width + x] = ColorConversion.ToBgra(value, ColorMode);
                }
            }
            return image;
        }

        /// <summary>
        /// Writes the image, scaled to this bitmap's size and converted to its colour mode, into
        /// the buffer; padding between rows is kept.
        /// </summary>
        internal void WritePixels(BgraImage image)
        {
            BgraImage scaled = image.ScaledTo(Width, Height);
            byte[] bytes = StartBytes();
            bool gray = ColorMode == ColorMode.Gray8;
            for (int y = 0; y < Height; y++)
            {
                int row = (int)(y * m_scanlineByteSize);
                for (int x = 0; x < Width; x++)
                {
                    uint value = ColorConversion.FromBgra(scaled.Pixels[y * Width + x], ColorMode);
                    if (gray)
                    {
                        bytes[row + x] = (byte)value;
                    }
                    else
                    {
                        BinaryPrimitives.WriteUInt32LittleEndian(new Span<byte>(bytes, row + x * 4, 4), value);
                    }
                }
            }
            bytes.CopyTo(m_pixels);
        }

        /// <summary>
        /// An array long enough for every row, holding the buffer's bytes where rows have padding
        /// to keep.
        /// </summary>
        private byte[] StartBytes()
        {
            int length = Height == 0 ? 0 : (int)((Height - 1) * m_scanlineByteSize) + RowByteSize;
            if (m_scanlineByteSize == RowByteSize)
            {
                return new byte[length];
            }
            byte[] bytes = m_pixels.ToArray();
            if (bytes.Length < length)
            {
                Array.Resize(ref bytes, length);
            }
            return bytes;
        }
    }

    /// <summary>
    /// A plane of a bitmap's pixels.
    /// </summary>
    public sealed class PlaneBuffer
    {
        internal PlaneBuffer(IBuffer buffer, uint pitch)
        {
            Buffer = buffer;
            Pitch = pitch;
        }

        public IBuffer Buffer { get; }

        /// <summary>
        /// The bytes from the start of a row to the start of the next.
        /// </summary>
        public uint Pitch { get; }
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
        /// The image resampled to the given size, each axis on its own; itself where the size is
        /// the same. Along an axis that shrinks, a pixel is the average of the source pixels it
        /// covers, each weighed by how much of it is covered; along one that grows, it is the
        /// linear interpolation of the two nearest source pixels.
        /// </summary>
        public BgraImage ScaledTo(int width, int height)
        {
            if (width == Width && height == Height)
            {
                return this;
            }
            var scaled = new BgraImage(width, height);
            if (Width == 0 || Height == 0)
            {
                return scaled;
            }
            Tap[][] columns = Taps(Width, width), rows = Taps(Height, height);
            var line = new float[Width * 4];
            for (int y = 0; y < height; y++)
            {
                Array.Clear(line);
                foreach (Tap row in rows[y])
                {
                    int start = row.Index * Width;
                    for (int x = 0; x < Width; x++)
                    {
                        uint pixel = Pixels[start + x];
                        for (int channel = 0; channel < 4; channel++)
                        {
                            line[x * 4 + channel] += row.Weight * ((pixel >> (channel * 8)) & 0xff);
                        }
                    }
                }
                for (int x = 0; x < width; x++)
                {
                    uint pixel = 0;
                    for (int channel = 0; channel < 4; channel++)
                    {
                        float sum = 0;
                        foreach (Tap column in columns[x])
                        {
                            sum += column.Weight * line[column.Index * 4 + channel];
                        }
                        pixel |= (uint)Math.Max(0, Math.Min(255, (int)Math.Round(sum))) << (channel * 8);
                    }
                    scaled.Pixels[y * width + x] = pixel;
                }
            }
            return scaled;
        }

        /// <summary>
        /// For each target pixel along an axis, the source pixels it is made of and their weights,
        /// which add up to 1.
        /// </summary>
        private static Tap[][] Taps(int sourceLength, int targetLength)
        {
            var taps = new Tap[targetLength][];
            double scale = (double)sourceLength / targetLength;
            for (int i = 0; i < targetLength; i++)
            {
                if (scale > 1)
                {
                    double start = i * scale, end = Math.Min(sourceLength, (i + 1) * scale);
                    int first = (int)start, last = Math.Min(sourceLength - 1, (int)Math.Ceiling(end) - 1);
                    taps[i] = new Tap[last - first + 1];
                    for (int j = first; j <= last; j++)
                    {
                        double covered = Math.Min(end, j + 1) - Math.Max(start, j);
                        taps[i][j - first] = new Tap(j, (float)(covered / scale));
                    }
                }
                else
                {
                    double center = Math.Max(0, Math.Min(sourceLength - 1, (i + 0.5) * scale - 0.5));
                    int left = (int)center, right = Math.Min(sourceLength - 1, left + 1);
                    float fraction = (float)(center - left);
                    taps[i] = new[] { new Tap(left, 1 - fraction), new Tap(right, fraction) };
                }
            }
            return taps;
        }

        private struct Tap
        {
            public Tap(int index, float weight)
            {
                Index = index;
                Weight = weight;
            }

            public readonly int Index;
            public readonly float Weight;
        }
    }

    /// <summary>
    /// Converts a pixel between 0xAARRGGBB and a colour mode: a 4-byte mode's pixel as its
    /// little-endian uint, a Gray8 pixel as its byte. Grey is the luma of the colour, and a grey
    /// becomes an opaque colour of that value in each channel.
    /// </summary>
    internal static class ColorConversion
    {
        public static uint FromBgra(uint bgra, ColorMode colorMode)
        {
            double r = (bgra >> 16) & 0xff, g = (bgra >> 8) & 0xff, b = bgra & 0xff;
            switch (colorMode)
            {
                case ColorMode.Bgra8888:
                    return bgra;
                case ColorMode.Ayuv4444:
                    uint yy = Clamp(0.299 * r + 0.587 * g + 0.114 * b);
                    uint u = Clamp(-0.168736 * r - 0.331264 * g + 0.5 * b + 128);
                    uint v = Clamp(0.5 * r - 0.418688 * g - 0.081312 * b + 128);
                    return (bgra & 0xff000000) | (yy << 16) | (u << 8) | v;
                case ColorMode.Argb8888:
                    return BinaryPrimitives.ReverseEndianness(bgra);
                case ColorMode.Gray8:
                    return Luma(bgra);
                case ColorMode.Pbgra32:
                    double alpha = (bgra >> 24) / 255.0;
                    return (bgra & 0xff000000) | Clamp(r * alpha) << 16 | Clamp(g * alpha) << 8 | Clamp(b * alpha);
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
                case ColorMode.Argb8888:
                    return BinaryPrimitives.ReverseEndianness(value);
                case ColorMode.Gray8:
                    return 0xff000000 | (value & 0xff) * 0x010101;
                case ColorMode.Pbgra32:
                    uint alpha = value >> 24;
                    if (alpha == 0)
                    {
                        return 0;
                    }
                    double factor = 255.0 / alpha;
                    return (value & 0xff000000) | Clamp(((value >> 16) & 0xff) * factor) << 16
                        | Clamp(((value >> 8) & 0xff) * factor) << 8 | Clamp((value & 0xff) * factor);
                default:
                    throw new NotSupportedException("Colour mode not supported: " + colorMode);
            }
        }

        /// <summary>
        /// The pixel's luma, 0.299 R + 0.587 G + 0.114 B, 0 to 255.
        /// </summary>
        public static uint Luma(uint bgra)
        {
            return Clamp(0.299 * ((bgra >> 16) & 0xff) + 0.587 * ((bgra >> 8) & 0xff) + 0.114 * (bgra & 0xff));
        }

        private static uint Clamp(double value)
        {
            return (uint)Math.Max(0, Math.Min(255, Math.Round(value)));
        }
    }
}
