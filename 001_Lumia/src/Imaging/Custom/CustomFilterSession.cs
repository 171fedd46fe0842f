/*
 * Runs one processing session of a custom filter. BeginProcessing is called first: on the first
 * request it fixes the accepted color mode and image size, and on every request it sizes the
 * source and target pixel arrays. ProcessBlock is then called for each block; it maps the block
 * onto those arrays and passes both regions to the owning filter's OnProcessFromSession. The
 * session returns itself as the response, so the buffers the caller fills and reads are the same
 * arrays that ProcessBlock exposes.
 */
using System;
using System.Linq;
using Windows.Foundation;
using Windows.Storage.Streams;
using Lumia.InteropServices.WindowsRuntime;

namespace Lumia.Imaging.Custom
{
    internal class CustomFilterSession : ICustomFilterSession, ICustomFilterResponse, IDisposable
    {
        /// <summary>
        /// The filter whose OnProcessFromSession gets each block; it copies ImageSize,
        /// AcceptedColorMode and SessionState from this session.
        /// </summary>
        private readonly CustomFilterBase m_customFilterBase;
        private readonly ColorMode[] m_supportedColorModes;

        private uint[] m_sourcePixels;
        private uint[] m_targetPixels;
        private IBuffer m_sourceBuffer;
        private IBuffer m_targetBuffer;
        private PixelRegion m_sourcePixelRegion;
        private PixelRegion m_targetPixelRegion;
        /// <summary>
        /// The byte length of the latest request's source buffer, kept so ProcessBlock can work out
        /// the source row count.
        /// </summary>
        private uint m_requestedSourceBufferLength;
        /// <summary>
        /// Cleared after the first BeginProcessing, so later requests keep the first request's
        /// color mode and image size.
        /// </summary>
        private bool m_isFirstRequest = true;
        private object m_sessionState;

        void ICustomFilterSession.ProcessBlock(CustomFilterBlockParameters blockParameters)
        {
            // The start index counts pixels and the pitch is pixels per row, so start 250 with
            // pitch 100 gives x 50 and y 2.
            var xx = blockParameters.SourceStartIndex % blockParameters.SourcePitch;
            var yy = blockParameters.SourceStartIndex / blockParameters.SourcePitch;
            var sw = blockParameters.SourcePitch;
            // The source length is in bytes at 4 per pixel, so 40000 bytes with pitch 100 give 100
            // rows.
            var sh = m_requestedSourceBufferLength / (4 * blockParameters.SourcePitch);

            m_sourcePixelRegion.StartIndex = (int)blockParameters.SourceStartIndex;
            m_sourcePixelRegion.Pitch = blockParameters.SourcePitch;
            m_sourcePixelRegion.Bounds = new Rect(xx, yy, blockParameters.Width, blockParameters.Height);
            m_sourcePixelRegion.ImageSize = new Size(sw, sh);

            // The target is packed per block, starting at 0 with the block width as pitch, while
            // Bounds keep the block's position in the image.
            m_targetPixelRegion.StartIndex = 0;
            m_targetPixelRegion.Pitch = blockParameters.Width;
            m_targetPixelRegion.Bounds = new Rect(blockParameters.X, blockParameters.Y, blockParameters.Width, blockParameters.Height);
            m_targetPixelRegion.ImageSize = new Size(blockParameters.Width, blockParameters.Height);

            m_customFilterBase.OnProcessFromSession(m_sourcePixelRegion, m_targetPixelRegion, this);
        }

        public CustomFilterSession(
            CustomFilterBase customFilterBase,
            ColorMode[] supportedColorModes,
            object sessionState)
        {
            m_customFilterBase = customFilterBase;
            m_supportedColorModes = supportedColorModes;

            m_sessionState = sessionState;
        }

        private static uint GetDesiredCapacity(uint requestedLength)
        {
            return Math.Max(65536, requestedLength);
        }

        private static IBuffer UpdatePixelsAndBuffer(ref uint[] pixels, ref IBuffer buffer, uint requestedLength)
        {
            // The element count is multiplied by 4 to get bytes, matching the byte lengths that
            // requests give.
            var bufferLength = pixels == null ? 0u : (uint)pixels.Length * 4;
            // A 10000-byte request allocates 65536 bytes (16384 uints), and a later 30000-byte
            // request reuses them.
            var desiredCapacity = GetDesiredCapacity(requestedLength);
            if (pixels == null || bufferLength < desiredCapacity)
            {
                // The pixels are only reallocated when they are too small for the request. A minimum capacity
                // avoids continuous reallocation when the requested lengths vary.
                pixels = new uint[desiredCapacity / 4];
                DisposableHelper.DisposeAndSetToNull(ref buffer);
                buffer = pixels.AsBuffer();
            }
            return buffer;
        }

        private Size m_imageSize;
        ICustomFilterResponse ICustomFilterSession.BeginProcessing(ICustomFilterRequest request)
        {
            if (m_isFirstRequest)
            {
                m_imageSize = request.ImageSize;
                var preferredColorMode = request.PreferredColorMode;
                if (m_supportedColorModes.Contains(preferredColorMode))
                {
                    m_acceptedColorMode = preferredColorMode;
                }
                else
                {
                    // The fallback is the first supported mode; CustomFilterBase keeps this list
                    // non-empty and in preferred order.
                    m_acceptedColorMode = m_supportedColorModes[0];
                }
                m_isFirstRequest = false;
            }

            // Recorded on every request, not only the first, because each request can bring a
            // different source length.
            m_requestedSourceBufferLength = request.SourceBufferLength;
            UpdatePixelsAndBuffer(ref m_sourcePixels, ref m_sourceBuffer, request.SourceBufferLength);
            UpdatePixelsAndBuffer(ref m_targetPixels, ref m_targetBuffer, request.TargetBufferLength);

            // The regions are rebuilt after sizing because either array may have just been
            // replaced.
            m_sourcePixelRegion = new PixelRegion(m_sourcePixels);
            m_targetPixelRegion = new PixelRegion(m_targetPixels);

            // The session is its own response, so its TargetBuffer and SourceBuffer are the
            // buffers just sized.
            return this;
        }

        internal Size ImageSize
        {
            get
            {
                return m_imageSize;
            }
        }

        private ColorMode m_acceptedColorMode;

        internal ColorMode AcceptedColorMode
        {
            get
            {
                return m_acceptedColorMode;
            }
        }

        IBuffer ICustomFilterResponse.TargetBuffer
        {
            get
            {
                return m_targetBuffer;
            }
        }

        IBuffer ICustomFilterResponse.SourceBuffer
        {
            get
            {
                return m_sourceBuffer;
            }
        }

        ColorMode ICustomFilterResponse.ColorMode
        {
            get
            {
                return m_acceptedColorMode;
            }
        }

        internal object SessionState
        {
            get
            {
                return m_sessionState;
            }
        }

        void IDisposable.Dispose()
        {
            m_sourcePixels = null;
            m_targetPixels = null;

            DisposableHelper.DisposeAndSetToNull(ref m_sourceBuffer);
            DisposableHelper.DisposeAndSetToNull(ref m_targetBuffer);
        }
    }
}
