using System;
using Windows.Foundation;
using Windows.Storage.Streams;
using Windows.UI;
using Lumia.InteropServices.WindowsRuntime;

namespace Lumia.Imaging.Custom
{
    /// <summary>
    /// Represents an effect that is fully defined by the user. For example the user can decide what calculations there are done
    /// to the individual pixels of the image.
    /// </summary>
    public abstract class CustomEffectBase : IImageProvider, IImageConsumer, IDisposable, ICustomEffect
    {
        /// <summary>
        /// The adapter is the only link to the processing pipeline: every public member forwards to
        /// it, and both Dispose paths release it.
        /// </summary>
        private CustomEffectAdapter m_customEffectAdapter;
        /// <summary>
        /// When true, one pixel array serves as both source and target, so OnProcess reads and
        /// writes the same memory.
        /// </summary>
        private readonly bool m_isInplace;

        private uint[] m_sourcePixels;
        private IBuffer m_sourceBuffer;
        private uint[] m_targetPixels;
        private IBuffer m_targetBuffer;
        private Size m_size;

        /// <summary>
        /// Called when custom effect needs to process pixels.
        /// </summary>
        /// <param name="sourcePixelRegion">Pixel region to be processed.</param>
        /// <param name="targetPixelRegion">Target pixel region that has the same dimensions and bounds as the <paramref name="sourcePixelRegion"/> where the result must be written.  In inplace mode this is the same pixel region as the source pixel region.</param>
        protected abstract void OnProcess(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion);

        /// <summary>
        /// Creates an instance of the class with the given source.
        /// </summary>
        /// <param name="source">Source image.</param>
        /// <param name="isInplace">Defines whether to modify the source image directly or to create a new image.</param>
        protected CustomEffectBase(IImageProvider source, bool isInplace = false)
        {
            // Checked before the adapter is created, so a null source fails here and not inside
            // the adapter.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            m_isInplace = isInplace;
            m_customEffectAdapter = new CustomEffectAdapter(this, this, source);
        }

        /// <param name="disposing">Has the value <b>true</b> if called from Dispose; otherwise, <b>false</b>.</param>
        protected virtual void Dispose(bool disposing) 
        {
            // The managed pixel arrays and their buffers are dropped only on an explicit Dispose;
            // the adapter below is released on either path.
            if (disposing) 
            {
                m_sourcePixels = null;
                m_targetPixels = null;

                DisposableHelper.DisposeAndSetToNull(ref m_sourceBuffer);
                DisposableHelper.DisposeAndSetToNull(ref m_targetBuffer);
            }
            DisposableHelper.DisposeAndSetToNull(ref m_customEffectAdapter);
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
        /// Gets and sets the image provider from which the image for the custom effect is taken.
        /// </summary>
        public IImageProvider Source
        {
            get { return m_customEffectAdapter.Source; }
            set { m_customEffectAdapter.Source = value; }
        }

        /// <summary>
        /// Called when custom effect needs to load asynchronously.
        /// </summary>
        /// <returns>An asynchronous action, or null if not needed.</returns>
        protected virtual IAsyncAction OnLoadAsync()
        {
            return null;
        }

        private void Process(Rect rect)
        {
            // The pitch equals the truncated image width because the arrays hold exactly Width *
            // Height pixels with no row padding. In in-place mode both regions wrap
            // m_sourcePixels.
            OnProcess(
                new PixelRegion(m_sourcePixels, (int)m_size.Width, m_size, rect),
                new PixelRegion(m_isInplace ? m_sourcePixels : m_targetPixels, (int)m_size.Width, m_size, rect));
        }

        private static IBuffer UpdatePixelsAndBuffer(ref uint[] pixels, ref IBuffer buffer, Size size)
        {
            // Both dimensions are truncated before multiplying; for example 640 x 480 needs 307200
            // pixels, or 1228800 bytes.
            int requiredPixelsLength = (int)size.Width * (int)size.Height;
            // The array is reallocated only when the pixel count changes, so 200 x 100 and 100 x
            // 200 reuse the same array. The old buffer is disposed before a new one wraps the new
            // array, which keeps buffer and array paired.
            if (pixels == null || pixels.Length != requiredPixelsLength)
            {
                pixels = new uint[requiredPixelsLength];
                DisposableHelper.DisposeAndSetToNull(ref buffer);
                buffer = pixels.AsBuffer();
            }

            return buffer;
        }

        private IBuffer ProvideSourceBuffer(Size size)
        {
            // The size is recorded here and used later by Process for both regions, so the source
            // buffer must be provided before any Process call.
            m_size = size;
            return UpdatePixelsAndBuffer(ref m_sourcePixels, ref m_sourceBuffer, size);
        }

        private IBuffer ProvideTargetBuffer(Size size)
        {
            // In in-place mode the target request returns the source buffer, so the result lands
            // in the same array that OnProcess reads.
            return m_isInplace ? ProvideSourceBuffer(size) : UpdatePixelsAndBuffer(ref m_targetPixels, ref m_targetBuffer, size);
        }

        /// <summary>
        /// Converts a 32-bit unsigned integer to a <see cref="Windows.UI.Color"/>.
        /// </summary>
        /// <param name="uintColor">A 32-bit unsigned integer to be converted.</param>
        /// <returns>A <see cref="Windows.UI.Color"/> structure.</returns>
        public static Color ToColor(uint uintColor)
        {
            // The top byte is alpha, then red, green and blue; for example 0x80FF0000 gives A =
            // 128, R = 255, G = 0, B = 0.
            byte a = (byte)((uintColor >> 24) & 0xff);
            byte r = (byte)((uintColor >> 16) & 0xff);
            byte g = (byte)((uintColor >> 8) & 0xff);
            byte b = (byte)(uintColor & 0xff);

            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Converts a <see cref="Windows.UI.Color"/> to a 32-bit unsigned integer.
        /// </summary>
        /// <param name="color">The <see cref="Windows.UI.Color"/> to be converted.</param>
        /// <returns>A 32-bit unsigned integer.</returns>
        public static uint FromColor(Color color)
        {
            // Inverse of ToColor: A = 255, R = 0x12, G = 0x34, B = 0x56 packs to 0xFF123456.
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
        public IAsyncAction PreloadAsync()
        {
            return m_customEffectAdapter.PreloadAsync();
        }

        /// <summary>
        /// Retrieves basic information about the image provided by the provider.
        /// </summary>
        /// <returns>The information about the image.</returns>
        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return m_customEffectAdapter.GetInfoAsync();
        }

        /// <summary>
        /// Locks image and informs the image provider about the required output.
        /// </summary>
        /// <param name="renderRequest">The render request.</param>
        /// <returns>Returns <b>true</b> if the image is already locked.</returns>
        public bool Lock(RenderRequest renderRequest)
        {
            return m_customEffectAdapter.Lock(renderRequest);
        }

        /// <summary>
        /// Gets the image from the provider as a bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap to draw the output to. Must be at least as large as the render request and have a valid buffer.</param>
        /// <param name="outputOption">The output option.</param>
        /// <returns>The result which contains the bitmap and information whether the image size has changed.</returns>
        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return m_customEffectAdapter.GetBitmapAsync(bitmap, outputOption);
        }

        /// <summary>
        /// The ICustomEffect callbacks are explicit so they stay off the public surface of derived
        /// effects.
        /// </summary>
        IAsyncAction ICustomEffect.LoadAsync()
        {
            return OnLoadAsync();
        }

        IBuffer ICustomEffect.ProvideSourceBuffer(Size imageSize)
        {
            return ProvideSourceBuffer(imageSize);
        }

        IBuffer ICustomEffect.ProvideTargetBuffer(Size imageSize)
        {
            return ProvideTargetBuffer(imageSize);
        }

        void ICustomEffect.Process(Rect rect)
        {
            Process(rect);
        }
    }
}
