// Stand-in for the imaging library's renderers (Lumia.Imaging): to JPEG bytes, into a bitmap, and into a writeable bitmap.
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using StbImageWriteSharp;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml.Media.Imaging;

namespace Lumia.Imaging
{
    /// <summary>
    /// Renders its source at its size (the source's own size unless set) and encodes it as a JPEG.
    /// </summary>
    public sealed class JpegRenderer : IDisposable
    {
        private const int Quality = 90;

        private IImageProvider m_source;
        private Size m_size = Size.Empty;

        public JpegRenderer(IImageProvider source)
        {
            m_source = source;
        }

        /// <summary>
        /// The JPEG's size in pixels: the source's image is scaled to it.
        /// </summary>
        public Size Size
        {
            set { m_size = value; }
        }

        /// <summary>
        /// The JPEG file's bytes.
        /// </summary>
        public IAsyncOperation<IBuffer> RenderAsync()
        {
            return RenderCoreAsync(m_source, m_size).AsAsyncOperation();
        }

        public void Dispose()
        {
            m_source = null;
        }

        private static async Task<IBuffer> RenderCoreAsync(IImageProvider source, Size size)
        {
            source.Lock(new RenderRequest());
            if (size.IsEmpty)
            {
                size = await Rendering.GetSizeAsync(source).ConfigureAwait(false);
            }
            BgraImage image = await Rendering.RenderAsync(source, size).ConfigureAwait(false);
            var rgba = new byte[image.Pixels.Length * 4];
            for (int i = 0; i < image.Pixels.Length; i++)
            {
                uint pixel = image.Pixels[i];
                rgba[i * 4] = (byte)(pixel >> 16);
                rgba[i * 4 + 1] = (byte)(pixel >> 8);
                rgba[i * 4 + 2] = (byte)pixel;
                rgba[i * 4 + 3] = (byte)(pixel >> 24);
            }
            using (var jpeg = new MemoryStream())
            {
                new ImageWriter().WriteJpg(rgba, image.Width, image.Height, ColorComponents.RedGreenBlueAlpha, jpeg, Quality);
                return jpeg.ToArray().AsBuffer();
            }
        }
    }

    /// <summary>
    /// Renders its source into its bitmap: scaled to the bitmap's size (each pixel the average of
    /// those it covers where the image shrinks) and converted to the bitmap's colour mode.
    /// </summary>
    public sealed class BitmapRenderer : IDisposable
    {
        private IImageProvider m_source;
        private Bitmap m_bitmap;

        public BitmapRenderer()
        {
        }

        public BitmapRenderer(IImageProvider source)
        {
            m_source = source;
        }

        public BitmapRenderer(IImageProvider source, Bitmap bitmap)
        {
            m_source = source;
            m_bitmap = bitmap;
        }

        public Bitmap Bitmap
        {
            set { m_bitmap = value; }
        }

        public IImageProvider Source
        {
            set { m_source = value; }
        }

        /// <summary>
        /// The bitmap, rendered; done by the time the operation returns where the source renders
        /// at once, as this library's sources do.
        /// </summary>
        public IAsyncOperation<Bitmap> RenderAsync()
        {
            return RenderCoreAsync(m_source, m_bitmap).AsAsyncOperation();
        }

        public void Dispose()
        {
            m_source = null;
            m_bitmap = null;
        }

        private static async Task<Bitmap> RenderCoreAsync(IImageProvider source, Bitmap bitmap)
        {
            if (source == null || bitmap == null)
            {
                throw new InvalidOperationException("The renderer needs a source and a bitmap.");
            }
            source.Lock(new RenderRequest());
            return await source.GetBitmapAsync(bitmap, OutputOption.Stretch).AsTask().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Renders its source into the writeable bitmap's pixels, scaled to the bitmap.
    /// </summary>
    public sealed class WriteableBitmapRenderer : IDisposable
    {
        private IImageProvider m_source;
        private readonly WriteableBitmap m_writeableBitmap;
        private readonly OutputOption m_outputOption;

        public WriteableBitmapRenderer(IImageProvider source, WriteableBitmap writeableBitmap, OutputOption outputOption)
        {
            m_source = source;
            m_writeableBitmap = writeableBitmap;
            m_outputOption = outputOption;
        }

        public IAsyncOperation<WriteableBitmap> RenderAsync()
        {
            return RenderCoreAsync().AsAsyncOperation();
        }

        public void Dispose()
        {
            m_source = null;
        }

        private async Task<WriteableBitmap> RenderCoreAsync()
        {
            var bitmap = new Bitmap(new Size(m_writeableBitmap.PixelWidth, m_writeableBitmap.PixelHeight), ColorMode.Bgra8888,
                (uint)m_writeableBitmap.PixelWidth * 4, m_writeableBitmap.PixelBuffer);
            m_source.Lock(new RenderRequest());
            await m_source.GetBitmapAsync(bitmap, m_outputOption).AsTask().ConfigureAwait(false);
            return m_writeableBitmap;
        }
    }

    public static class BufferFactory
    {
        /// <summary>
        /// A buffer of a UI object, used from any thread; here any thread may use it as it is.
        /// </summary>
        public static IBuffer CreateFromBuffer(IBuffer pixelBuffer, CoreDispatcher dispatcher)
        {
            return pixelBuffer;
        }
    }
}
