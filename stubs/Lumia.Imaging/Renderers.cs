// Stand-in for the imaging library's renderers (Lumia.Imaging): to JPEG bytes, and into a writeable bitmap.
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
    /// Renders its source at the source's own size and encodes it as a JPEG.
    /// </summary>
    public sealed class JpegRenderer : IDisposable
    {
        private const int Quality = 90;

        private IImageProvider m_source;

        public JpegRenderer(IImageProvider source)
        {
            m_source = source;
        }

        /// <summary>
        /// The JPEG file's bytes.
        /// </summary>
        public IAsyncOperation<IBuffer> RenderAsync()
        {
            return RenderCoreAsync(m_source).AsAsyncOperation();
        }

        public void Dispose()
        {
            m_source = null;
        }

        private static async Task<IBuffer> RenderCoreAsync(IImageProvider source)
        {
            source.Lock(new RenderRequest());
            BgraImage image = await Rendering.RenderAsync(source, await Rendering.GetSizeAsync(source));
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
            await m_source.GetBitmapAsync(bitmap, m_outputOption);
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
