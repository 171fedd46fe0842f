using System;
using System.Threading.Tasks;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Lenses.Photo
{
    /// <summary>
    /// Photo lens implementation using low lag photo capture.
    /// </summary>
    public class QuickPhotoLens:IPhotoLens
    {
        private MediaCapture m_mediaCapture;
        private LowLagPhotoCapture m_llp;

        /// <inheritdoc/>
        public event EventHandler CaptureStarting;

        /// <inheritdoc/>
        public event EventHandler CaptureStarted;

        /// <inheritdoc/>
        public event EventHandler CaptureStopped;

        /// <inheritdoc/>
        public event EventHandler<Frame> FrameCaptured;

        /// <inheritdoc/>
        public event EventHandler<Frame> ThumbnailCaptured;

        /// <inheritdoc/>
        public ICamera Camera
        {
            get;
            set;
        }

        /// <inheritdoc/>
        public Resolution CaptureResolution
        {
            get;
            set;
        }

        /// <inheritdoc/>
        public bool ThumbnailCaptureEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Creates new photo lens for given camera.
        /// </summary>
        /// <param name="camera">Camera instance.</param>
        public QuickPhotoLens(ICamera camera)
        {
            Camera = camera;
            // The camera's native device must be a MediaCapture; any other type makes this cast
            // throw.
            m_mediaCapture = (MediaCapture)Camera.NativeDevice;
        }

        /// <inheritdoc/>
        public async Task InitializeAsync()
        {
            // Primary use is set to photo before preparing the low lag capture.
            m_mediaCapture.VideoDeviceController.PrimaryUse = Windows.Media.Devices.CaptureUse.Photo;

            // InitializeAsync must complete before StartCapturingAsync or UnloadAsync, since both
            // use the prepared low lag capture.
            m_llp = await m_mediaCapture.PrepareLowLagPhotoCaptureAsync(ImageEncodingProperties.CreateJpeg());
        }

        /// <inheritdoc/>
        public async Task StartCapturingAsync()
        {
            if (CaptureStarting != null)
            {
                CaptureStarting(this, null);
            }

            // Both start events fire before the shot is taken, so listeners can react before the
            // capture begins.
            if (CaptureStarted != null)
            {
                CaptureStarted(this, null);
            }

            // The thumbnail and full frame events fire only after this single shot completes; a
            // failure here skips them and CaptureStopped.
            CapturedPhoto photo = await m_llp.CaptureAsync();

            if (ThumbnailCaptured != null)
            {
                // A frame is still raised when the thumbnail is missing, with a null stream and
                // unset size.
                Frame thumbFrame = new Frame() { Stream = photo.Thumbnail };

                if (photo.Thumbnail != null)
                {
                    thumbFrame.Width = photo.Thumbnail.Width;
                    thumbFrame.Height = photo.Thumbnail.Height;
                }

                ThumbnailCaptured(this, thumbFrame);
            }

            if (FrameCaptured != null)
            {
                Frame frame = new Frame() { Stream = photo.Frame };

                if (photo.Frame != null)
                {
                    frame.Width = photo.Frame.Width;
                    frame.Height = photo.Frame.Height;
                }

                FrameCaptured(this, frame);
            }

            if (CaptureStopped != null)
            {
                CaptureStopped(this, null);
            }
        }

        /// <inheritdoc/>
        public async Task StopCapturingAsync()
        {
        }

        /// <inheritdoc/>
        public async Task UnloadAsync()
        {
            // Releases the prepared low lag capture; a new capture needs InitializeAsync again.
            await m_llp.FinishAsync();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Dispose only drops references and does not finish the low lag capture; call
            // UnloadAsync first.
            Camera = null;
            m_mediaCapture = null;
        }
    }
}
