// Stand-in for the imaging library's image sources (Lumia.Imaging): an encoded image from a buffer provider or a buffer, a bitmap, and a plain colour.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using StbImageSharp;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI;

namespace Lumia.Imaging
{
    /// <summary>
    /// Decodes the image (JPEG, PNG) whose bytes its provider gives, once, on first use.
    /// </summary>
    public sealed class BufferProviderImageSource : IImageProvider, IDisposable
    {
        private IBufferProvider m_bufferProvider;
        private Task<BgraImage> m_decoding;

        public BufferProviderImageSource(IBufferProvider bufferProvider)
        {
            m_bufferProvider = bufferProvider;
        }

        public ImageFormat ImageFormat { get; set; }

        /// <summary>
        /// The frame to give; a JPEG or PNG has frame 0 only.
        /// </summary>
        public uint FrameIndex { get; set; }

        public IAsyncAction PreloadAsync()
        {
            return PreloadCoreAsync().AsAsyncAction();
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return GetBitmapCoreAsync(bitmap).AsAsyncOperation();
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return GetInfoCoreAsync().AsAsyncOperation();
        }

        /// <summary>
        /// The decoded image is held in memory, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        public void Dispose()
        {
            m_bufferProvider = null;
            m_decoding = null;
        }

        private async Task PreloadCoreAsync()
        {
            await GetFrameAsync().ConfigureAwait(false);
        }

        private async Task<Bitmap> GetBitmapCoreAsync(Bitmap bitmap)
        {
            bitmap.WritePixels(await GetFrameAsync().ConfigureAwait(false));
            return bitmap;
        }

        private async Task<ImageProviderInfo> GetInfoCoreAsync()
        {
            return new ImageProviderInfo((await GetFrameAsync().ConfigureAwait(false)).Size);
        }

        private Task<BgraImage> GetFrameAsync()
        {
            if (FrameIndex != 0)
            {
                throw new ArgumentOutOfRangeException("FrameIndex", "The image has one frame.");
            }
            if (m_decoding == null)
            {
                m_decoding = DecodeAsync(m_bufferProvider);
            }
            return m_decoding;
        }

        private static async Task<BgraImage> DecodeAsync(IBufferProvider bufferProvider)
        {
            return EncodedImage.Decode(await bufferProvider.GetAsync().AsTask().ConfigureAwait(false));
        }
    }

    /// <summary>
    /// Decodes the image (JPEG, PNG) in its buffer, once, on first use.
    /// </summary>
    public sealed class BufferImageSource : IImageProvider, IDisposable
    {
        private IBuffer m_buffer;
        private BgraImage m_image;

        public BufferImageSource(IBuffer buffer)
        {
            m_buffer = buffer;
        }

        public IAsyncAction PreloadAsync()
        {
            GetImage();
            return Task.CompletedTask.AsAsyncAction();
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            bitmap.WritePixels(GetImage());
            return Task.FromResult(bitmap).AsAsyncOperation();
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return Task.FromResult(new ImageProviderInfo(GetImage().Size)).AsAsyncOperation();
        }

        /// <summary>
        /// The decoded image is held in memory, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        public void Dispose()
        {
            m_buffer = null;
            m_image = null;
        }

        private BgraImage GetImage()
        {
            return m_image ?? (m_image = EncodedImage.Decode(m_buffer));
        }
    }

    /// <summary>
    /// Gives the bitmap's pixels as they are when it renders, so that a bitmap written again
    /// between renderings gives its new pixels.
    /// </summary>
    public sealed class BitmapImageSource : IImageProvider, IDisposable
    {
        private Bitmap m_bitmap;

        public BitmapImageSource(Bitmap bitmap)
        {
            m_bitmap = bitmap;
        }

        public IAsyncAction PreloadAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        /// <summary>
        /// Copies the pixels as they are where the target has the bitmap's size and colour mode,
        /// else converts and scales them.
        /// </summary>
        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            bitmap.CopyDataFrom(m_bitmap);
            return Task.FromResult(bitmap).AsAsyncOperation();
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return Task.FromResult(new ImageProviderInfo(m_bitmap.Dimensions)).AsAsyncOperation();
        }

        /// <summary>
        /// The bitmap is in memory, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        /// <summary>
        /// Lets go of the bitmap, which stays the caller's.
        /// </summary>
        public void Dispose()
        {
            m_bitmap = null;
        }
    }

    /// <summary>
    /// Decodes the bytes of a JPEG or PNG file.
    /// </summary>
    internal static class EncodedImage
    {
        public static BgraImage Decode(IBuffer buffer)
        {
            ImageResult decoded = ImageResult.FromMemory(buffer.ToArray(), ColorComponents.RedGreenBlueAlpha);
            var image = new BgraImage(decoded.Width, decoded.Height);
            byte[] rgba = decoded.Data;
            for (int i = 0; i < image.Pixels.Length; i++)
            {
                image.Pixels[i] = (uint)(rgba[i * 4 + 3] << 24 | rgba[i * 4] << 16 | rgba[i * 4 + 1] << 8 | rgba[i * 4 + 2]);
            }
            return image;
        }
    }

    /// <summary>
    /// An image of one colour, of its size.
    /// </summary>
    public sealed class ColorImageSource : IImageProvider
    {
        private readonly Size m_size;
        private readonly Color m_color;

        public ColorImageSource(Size size, Color color)
        {
            m_size = size;
            m_color = color;
        }

        public IAsyncAction PreloadAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            var image = new BgraImage(bitmap.Width, bitmap.Height);
            Array.Fill(image.Pixels, (uint)(m_color.A << 24 | m_color.R << 16 | m_color.G << 8 | m_color.B));
            bitmap.WritePixels(image);
            return Task.FromResult(bitmap).AsAsyncOperation();
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return Task.FromResult(new ImageProviderInfo(m_size)).AsAsyncOperation();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }
    }
}
