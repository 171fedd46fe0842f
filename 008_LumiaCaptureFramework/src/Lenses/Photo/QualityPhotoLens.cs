using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;

namespace Lumia.CaptureFramework.Lenses.Photo
{
    /// <summary>
    /// Photo lens.
    /// </summary>
    public class QualityPhotoLens : IPhotoLens
    {
        #region Private members

        /// <summary>
        /// Media capture object.
        /// </summary>
        private MediaCapture m_mediaCapture = null;

        #endregion

        #region Events

        /// <summary>
        /// Signal that capture is starting.
        /// </summary>
        public event EventHandler CaptureStarting;

        /// <summary>
        /// Signal that capture has started.
        /// </summary>
        public event EventHandler CaptureStarted;

        /// <summary>
        /// Signal that capture has stopped.
        /// </summary>
        public event EventHandler CaptureStopped;

        /// <summary>
        /// Signal that a frame was captured.
        /// </summary>
        public event EventHandler<Frame> FrameCaptured;

        /// <summary>
        /// Signal that a thumbnail was captured if thumbnail capture is enabled.
        /// </summary>
        public event EventHandler<Frame> ThumbnailCaptured;        

        #endregion

        #region Public methods

        /// <summary>
        /// Construct photo rendering lens.
        /// </summary>        
        public QualityPhotoLens(ICamera camera)
        {
            Camera = camera;
            // The camera's native device must be a MediaCapture; any other type throws an invalid
            // cast here.
            m_mediaCapture = (MediaCapture)Camera.NativeDevice;
        }

        /// <summary>
        /// Initialize lens.
        /// </summary>
        /// <returns>Asynchronous operation.</returns>
        public async Task InitializeAsync()
        {
            if (m_mediaCapture != null)
            {
                // Select video use format.
                m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Photo;

                // Confirmation frames drive ThumbnailCaptured, so thumbnails are only raised when
                // the device supports them and ThumbnailCaptureEnabled was set before this call.
                if (m_mediaCapture.VideoDeviceController.PhotoConfirmationControl.Supported == true)
                {
                    if (ThumbnailCaptureEnabled == true)
                    {
                        m_mediaCapture.VideoDeviceController.PhotoConfirmationControl.Enabled = true;
                        // Calling InitializeAsync twice with thumbnails enabled subscribes the
                        // handler twice, and each thumbnail is then raised twice.
                        m_mediaCapture.PhotoConfirmationCaptured += MediaCapture_PhotoConfirmationCaptured;
                    }
                    else
                    {
                        m_mediaCapture.VideoDeviceController.PhotoConfirmationControl.Enabled = false;
                    }
                }

                // CaptureResolution must be set before initializing; the same values are later
                // stamped on each captured frame.
                await Camera.SetPhotoCaptureResolutionAsync(CaptureResolution.Width, CaptureResolution.Height);
            }
        }

        /// <summary>
        /// Start capturing frames.
        /// </summary>
        /// <returns>Asynchronous operation.</returns>
        public async Task StartCapturingAsync()
        {
            if (CaptureStarting != null)
            {
                // Both start events fire before the capture is issued, so handlers run while no
                // photo exists yet.
                CaptureStarting(this, null);
            }

            if (CaptureStarted != null)
            {
                CaptureStarted(this, null);
            }
            
            // The in-memory stream is handed to the frame and becomes the subscriber's to dispose;
            // with no subscriber it is left undisposed.
            InMemoryRandomAccessStream imras = new InMemoryRandomAccessStream();
            // One JPEG still per call; the method captures once and then signals stop rather than
            // running continuously.
            await m_mediaCapture.CapturePhotoToStreamAsync(ImageEncodingProperties.CreateJpeg(), imras);            
            
            // Update stream position to zero.
            imras.Seek(0);

            // Width and Height report the requested resolution, not dimensions read from the
            // encoded JPEG.
            if (FrameCaptured != null)
            {
                Frame frame = new Frame();
                frame.Stream = imras;
                frame.Width = CaptureResolution.Width;
                frame.Height = CaptureResolution.Height;
                FrameCaptured(this, frame);
            }

            // CaptureStopped fires only after FrameCaptured handlers have returned, and is skipped
            // if the capture throws.
            if (CaptureStopped != null)
            {
                CaptureStopped(this, null);
            }            
        }

        /// <summary>
        /// Stop capturing frames.
        /// </summary>
        /// <returns>Asynchronous operation.</returns>
        public async Task StopCapturingAsync()
        {            
        }

        /// <summary>
        /// Uninitialize lens.
        /// </summary>
        /// <returns>Asynchronous operation.</returns>
        public async Task UnloadAsync()
        {
        }

        /// <summary>
        /// Dispose lens.
        /// </summary>
        public void Dispose()
        {
            if (m_mediaCapture != null)
            {
                // Unsubscribes even if InitializeAsync never subscribed; removing an absent
                // handler has no effect.
                m_mediaCapture.PhotoConfirmationCaptured -= MediaCapture_PhotoConfirmationCaptured;
                m_mediaCapture = null;
            }

            Camera = null;
        }

        #endregion        

        #region Public properties

        /// <summary>
        /// Camera reference.
        /// </summary>
        public ICamera Camera { get; set; }

        /// <summary>
        /// Capture resolution.
        /// </summary>
        public Resolution CaptureResolution { get; set; }

        /// <summary>
        /// Thumbnail capture.
        /// </summary>
        public bool ThumbnailCaptureEnabled { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Media capture photo confirmation event handler.
        /// </summary>
        /// <param name="sender">Media capture object.</param>
        /// <param name="args">Photo confirmation captured event args.</param>
        private void MediaCapture_PhotoConfirmationCaptured(MediaCapture sender, PhotoConfirmationCapturedEventArgs args)
        {
            if (ThumbnailCaptured != null)
            {
                Frame thumbnail = new Frame();
                // The confirmation frame is assigned even when null, leaving the thumbnail's size
                // at zero and DetachDataAsync returning null.
                thumbnail.Stream = args.Frame;

                if (args.Frame != null)
                {
                    thumbnail.Width = args.Frame.Width;
                    thumbnail.Height = args.Frame.Height;
                }

                ThumbnailCaptured(this, thumbnail);
            }
        }

        #endregion
    }
}
