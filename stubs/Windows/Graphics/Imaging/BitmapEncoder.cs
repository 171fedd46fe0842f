// Stand-in for the Windows Runtime image encoder (Windows.Graphics.Imaging): JPEG only, into an in-memory stream.
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Graphics.Imaging
{
    public enum BitmapPixelFormat
    {
        Bgra8 = 87,
    }

    public enum BitmapAlphaMode
    {
        Ignore = 2,
    }

    public sealed class BitmapEncoder
    {
        private readonly InMemoryRandomAccessStream m_stream;
        private byte[] m_rgba;
        private int m_width;
        private int m_height;

        private BitmapEncoder(InMemoryRandomAccessStream stream)
        {
            m_stream = stream;
        }

        public static Guid JpegEncoderId { get; } = new Guid("0e6e3a5c-5b1e-4d44-9d1b-64a7c2f3a1d0");

        public static IAsyncOperation<BitmapEncoder> CreateAsync(Guid encoderId, IRandomAccessStream stream)
        {
            if (encoderId != JpegEncoderId)
            {
                return Task.FromException<BitmapEncoder>(new NotSupportedException("Only JPEG is encoded.")).AsAsyncOperation();
            }
            return Task.FromResult(new BitmapEncoder((InMemoryRandomAccessStream)stream)).AsAsyncOperation();
        }

        /// <summary>
        /// Format, alpha mode and DPI are ignored here, and alpha is set opaque; Windows honours
        /// the format and records the DPI.
        /// </summary>
        public void SetPixelData(BitmapPixelFormat pixelFormat, BitmapAlphaMode alphaMode, uint width, uint height, double dpiX, double dpiY, byte[] pixels)
        {
            m_width = (int)width;
            m_height = (int)height;
            m_rgba = new byte[m_width * m_height * 4];
            for (int i = 0; i < m_rgba.Length; i += 4)
            {
                m_rgba[i] = pixels[i + 2];
                m_rgba[i + 1] = pixels[i + 1];
                m_rgba[i + 2] = pixels[i];
                m_rgba[i + 3] = 255;
            }
        }

        public IAsyncAction FlushAsync()
        {
            m_stream.Write(ImageCodec.EncodeJpeg(m_rgba, m_width, m_height));
            return Task.CompletedTask.AsAsyncAction();
        }
    }
}
