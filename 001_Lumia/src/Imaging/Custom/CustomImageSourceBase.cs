using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI;
using Lumia.InteropServices.WindowsRuntime;

namespace Lumia.Imaging.Custom
{
    /// <summary>
    /// Represents a user-defined override of an image source.
    /// </summary>
    public abstract class CustomImageSourceBase : IImageProvider, IDisposable, ICustomImageSource, IImageSize
    {
        /// <summary>
        /// This one array backs the single buffer handed to the pipeline, and OnProcess writes into
        /// it.
        /// </summary>
        private uint[] m_pixels;
        private IBuffer m_buffer;
        private CustomImageSourceAdapter m_customImageSourceAdapter;

        /// <summary>
        /// Called when image source needs to provide pixels.
        /// </summary>
        /// <param name="pixelRegion">Pixel region to be provided.</param>
        protected abstract void OnProcess(PixelRegion pixelRegion);

        /// <summary>
        /// Creates an instance of the class with desired size.
        /// </summary>
        /// <param name="size">Initial size of the image.</param>
        protected CustomImageSourceBase(Size size)
        {
            m_customImageSourceAdapter = new CustomImageSourceAdapter(this, this, size);
        }

        /// <param name="disposing">Has the value <b>true</b> if called from Dispose; otherwise, <b>false</b>.</param>
        protected virtual void Dispose(bool disposing) 
        {
            // The arrays are dropped only on an explicit Dispose; the adapter is released on
            // either path, and only once.
            if (disposing) 
            {
                m_pixels = null;
                m_buffer = null;
            }
            if (m_customImageSourceAdapter != null)
            {
                m_customImageSourceAdapter.Dispose();
                m_customImageSourceAdapter = null;
            }
        }

        /// <summary>
        /// Releases all resources used by an object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets whether the size can be set with <see cref="Size" />.
        /// </summary>
        public bool CanSetSize
        {
            get { return m_customImageSourceAdapter.CanSetSize; }
        }

        /// <summary>
        /// Gets or sets a <see cref="Windows.Foundation.Size"/> representing the image. Must be available in synchronous operation.
        /// </summary>
        public Windows.Foundation.Size Size
        {
            get { return m_customImageSourceAdapter.Size; }
            set { m_customImageSourceAdapter.Size = value; }
        }

        /// <summary>
        /// Called when image source needs to load asynchronously.
        /// </summary>
        protected virtual IAsyncAction OnLoadAsync()
        {
            // Returns an already completed action rather than null, so the default load finishes
            // at once.
            return Task.FromResult(true).AsAsyncAction();
        }

        private IBuffer ProvideBuffer(Size size)
        {
            return UpdatePixelsAndBuffer(ref m_pixels, ref m_buffer, size);
        }

        /// <summary>
        /// The dimensions come from the adapter's Size and not from the size given to
        /// ProvideBuffer, so the two are expected to match. The pitch is the truncated width.
        /// </summary>
        private void Process(Rect rect)
        {
            OnProcess(new PixelRegion(m_pixels, (int)Size.Width, Size, rect));
        }

        private static IBuffer UpdatePixelsAndBuffer(ref uint[] pixels, ref IBuffer buffer, Size size)
        {
            // For example, 100 x 50 needs 5000 pixels.
            int requiredPixelsLength = (int)size.Width * (int)size.Height;
            // A first allocation is zero-filled.
            if (pixels == null)
            {
                pixels = new uint[requiredPixelsLength];
                buffer = pixels.AsBuffer();
            }
            else if (pixels.Length != requiredPixelsLength)
            {
                // Array.Resize creates a new array and copies the leading pixels up to the shorter
                // length, so old content survives only as flat data, not row by row. A new buffer
                // must wrap the new array because the old buffer still wraps the old one. The same
                // pixel count with a different shape reuses the array untouched.
                Array.Resize(ref pixels, requiredPixelsLength);
                buffer = pixels.AsBuffer();
            }

            return buffer;
        }

        /// <summary>
        /// Converts a <see cref="Windows.UI.Color"/> to a 32-bit unsigned integer.
        /// </summary>
        /// <param name="color">The <see cref="Windows.UI.Color"/> to be converted.</param>
        /// <returns>A 32-bit unsigned integer.</returns>
        public static uint FromColor(Color color)
        {
            // Packs alpha into the top byte, then red, green and blue; A = 255, R = 0x12, G =
            // 0x34, B = 0x56 gives 0xFF123456.
            return
                unchecked(
                color.B |
                ((uint)color.G << 8) |
                ((uint)color.R << 16) |
                ((uint)color.A << 24));
        }

        /// <summary>
        /// Loads all the resources required to produce the image.
        /// </summary>
        /// <returns>The asynchronous action.</returns>
        /// <remarks>Call <see cref="PreloadAsync"/> before calling <see cref="GetInfoAsync"/> or <see cref="GetBitmapAsync"/>.</remarks>
        public IAsyncAction PreloadAsync()
        {
            return m_customImageSourceAdapter.PreloadAsync();
        }

        /// <summary>
        /// Retrieves basic information about the image provided by the provider.
        /// </summary>
        /// <returns>The information about the image.</returns>
        /// <remarks>Call <see cref="PreloadAsync"/> before calling this method.</remarks>
        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return m_customImageSourceAdapter.GetInfoAsync();
        }

        /// <summary>
        /// Locks image and informs the image provider about the required output.
        /// </summary>
        /// <param name="renderRequest">The render request.</param>
        /// <returns>Returns <b>true</b> if the image is already locked.</returns>
        /// <remarks>Call <see cref="PreloadAsync"/> before calling this method.</remarks>
        public bool Lock(RenderRequest renderRequest)
        {
            return m_customImageSourceAdapter.Lock(renderRequest);
        }

        /// <summary>
        /// Indicates that the provided image has changed and can be fetched again.
        /// </summary>
        public void Invalidate()
        {
            // The pixel array is kept; only the adapter is told that the image can be fetched
            // again.
            m_customImageSourceAdapter.Invalidate();
        }

        /// <summary>
        /// Gets the image from the provider as a bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap to draw the output to. Must be at least as large as the render request and have a valid buffer.</param>
        /// <param name="outputOption">The output option.</param>
        /// <returns>The result which contains the bitmap and information whether the image size has changed.</returns>
        /// <remarks>Call <see cref="PreloadAsync"/> before calling this method.</remarks>
        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return m_customImageSourceAdapter.GetBitmapAsync(bitmap, outputOption);
        }

        /// <summary>
        /// The ICustomImageSource callbacks are explicit so they stay off the public surface of
        /// derived sources.
        /// </summary>
        IAsyncAction ICustomImageSource.LoadAsync()
        {
            return OnLoadAsync();
        }

        IBuffer ICustomImageSource.ProvideBuffer(Size imageSize)
        {
            return ProvideBuffer(imageSize);
        }

        void ICustomImageSource.Process(Rect rect)
        {
            Process(rect);
        }
    }
}
