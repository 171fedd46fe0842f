using System;
using System.IO;
using Windows.Foundation;

namespace Lumia.Imaging
{
    /// <summary>
    /// Provides an image to a Lumia Imaging SDK effect from a stream.
    /// </summary>
    public sealed class StreamImageSource : IImageProvider, IActiveFrame, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the StreamImageSource with the given stream.
        /// </summary>
        /// <param name="stream">Stream multiple image formats.</param>
        /// <param name="imageFormat">The image format of the image behind the given stream. If autodetection is supported, and you don't supply a parameter the first frame beheaves as JpegCached (decodes and caches on first request) and subsequent multiframe accesses as will be StreamReread (decodes when you move to new frame).</param>
        public StreamImageSource(Stream stream, ImageFormat imageFormat = ImageFormat.Undefined)
        {
            Stream = stream;
            // The stream setter has already created the inner source, so the format can be applied
            // here.
            m_bufferProviderImageSource.ImageFormat = imageFormat;
        }

        /// <summary>
        /// Set a new source stream to be decoded, you can call this method if you don't wish to recreate the whole objects.
        /// </summary>
        public Stream Stream
        {
            get
            {
                return m_originalStream;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Reassigning the same stream keeps the already-loaded buffer and decoded state.
                if (ReferenceEquals(value, m_originalStream))
                {
                    // Not changing, we can safely leave the old provider there in place, and avoid some allocations.
                    return;
                }

                // Changing... dispose & recreate
                DisposableHelper.DisposeAndSetToNull(ref m_bufferProviderImageSource); 
                // Only the image source is disposed above; the previous StreamBufferProvider is
                // replaced without being disposed here.
                m_streamBufferProvider = new StreamBufferProvider(value);
                m_bufferProviderImageSource = new BufferProviderImageSource(m_streamBufferProvider);

                // This is stored last, so a failure while building the providers leaves the old
                // stream reference in place.
                m_originalStream = value;
            }
        }

        /// <summary>
        /// The image format of Stream behind this provider.
        /// </summary>
        public ImageFormat ImageFormat
        {
            get
            {
                // This delegates to the inner source, so it fails after Dispose has set that
                // source to null.
                return m_bufferProviderImageSource.ImageFormat;
            }
            set
            {
                m_bufferProviderImageSource.ImageFormat = value;
            }
        }

        /// <summary>
        /// Navigate to a certain frame (another image or page in multipage PDF/TIFF). Only valid for multiframe formats.
        /// </summary>
        public uint FrameIndex
        {
            get
            {
                return m_bufferProviderImageSource.FrameIndex;
            }
            set
            {
                m_bufferProviderImageSource.FrameIndex = value;
            }
        }

        /// <summary>
        /// Ensure there's a bitmap ready to be read from this image. NOTE: This is a performance-oriented optimization;
        /// it isn't necessary. You can skip preloading if you are fine taking the hit during effect process.
        /// </summary>
        /// <returns>An async operation representing the state of the action.</returns>
        public IAsyncAction PreloadAsync()
        {
            return m_bufferProviderImageSource.PreloadAsync();
        }

        /// <summary>
        /// Gets the contents of the ImageProvider.
        /// </summary>
        /// <param name="bitmap">The bitmap containing the information.</param>
        /// <param name="outputOption">The output option. </param>
        /// <returns>The operation.</returns>
        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return m_bufferProviderImageSource.GetBitmapAsync(bitmap, outputOption);
        }

        /// <summary>Gets information about the image provider.</summary>
        /// <returns>The operation.</returns>
        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return m_bufferProviderImageSource.GetInfoAsync();
        }

        /// <summary>
        /// This method should be called before using an image source as an input to a <see cref="FilterEffect"/>.
        /// Depending on the IImageProvider, you also need to Unlock when you're done using it - for Random Access type images (See: <see cref="ImageProviderTraits"/>) this method does nothing.
        /// NOTE: This API section is only needed when implementing custom <see cref="IImageProvider"/> and <see cref="IFilter"/> amendments.
        /// </summary>
        /// <param name="renderRequest"> <see cref="RenderRequest"/> object containing enough context information to make decisions about how match implementation provides images in their native format for maximum efficiency.</param>
        /// <returns>True if succeeds, False if fails.</returns>
        public bool Lock(RenderRequest renderRequest)
        {
            return m_bufferProviderImageSource.Lock(renderRequest);
        }

        /// <summary>
        /// Dispose allocated resources.
        /// </summary>
        public void Dispose()
        {
            // The image source is disposed before the buffer provider it reads from.
            DisposableHelper.DisposeAndSetToNull(ref m_bufferProviderImageSource);
            m_originalStream = null;
            DisposableHelper.DisposeAndSetToNull(ref m_streamBufferProvider);
        }

        private BufferProviderImageSource m_bufferProviderImageSource;
        private Stream m_originalStream;
        private StreamBufferProvider m_streamBufferProvider;
    }
}
