using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Lumia.CaptureFramework.Lenses
{
    public class BurstLens : PhotoLens
    {
        /// <summary>
        /// With 4 photos per second, FRAME_MAX_INDEX is 2 * 4 + 1 = 9. Indices 0 through 9 are
        /// delivered before the burst stops itself, which is about ten photos, or roughly two and a
        /// half seconds at the full rate.
        /// </summary>
        private const uint FRAME_RATE = 4;
        private const uint FRAME_MAX_INDEX = (2 * FRAME_RATE) + 1;
        private LowLagPhotoSequenceCapture m_llps;

        private uint m_index = 0;

        private object m_mutex = new object();


        public event EventHandler<Frame> ThumbnailCaptured;

        public bool ThumbnailCaptureEnabled { get; set; }

        public BurstLens(ICamera camera)
        {
            Camera = camera;

            ThumbnailCaptureEnabled = true;
        }

        /// <summary>
        /// Initializes the photo lens.
        /// </summary>
        /// <returns>Task.</returns>
        public override async Task InitializeAsync()
        {
            MediaCapture mc = (MediaCapture)Camera.NativeDevice;

            // Special steps to invoke fast shutter. NOTE: This property must be set before calling PrepareLowLagPhotoSequenceCaptureAsync!
            mc.VideoDeviceController.PrimaryUse = CaptureUse.Photo;

            // Disable Photo confirmation
            if (mc.VideoDeviceController.PhotoConfirmationControl.Supported)
                mc.VideoDeviceController.PhotoConfirmationControl.Enabled = false;

            // HACK: Resetting max resolution because of possible bug in LowLagPhotoSequneceControl
            // implementation that causes it to freeze if preview and max photo resolutions are different.
            await Camera.SetPhotoCaptureResolutionAsync(CaptureResolution.Width, CaptureResolution.Height);

            LowLagPhotoSequenceControl control = mc.VideoDeviceController.LowLagPhotoSequence;

            // Maximum FPS rate.
            control.PhotosPerSecondLimit = Math.Min(FRAME_RATE, control.MaxPhotosPerSecond);

            // Enable thumbnail
            if (ThumbnailCaptureEnabled)
            {
                control.ThumbnailEnabled = true;
                control.ThumbnailFormat = MediaThumbnailFormat.Bgra8;
                // Thumbnails are sized from the preview width, so they match what the preview
                // shows.
                control.DesiredThumbnailSize = (uint)Camera.PreviewResolution.Width;
            }

            ImageEncodingProperties captureFormat = ImageEncodingProperties.CreateJpeg();
            // PrimaryUse and the control settings above must already be in place here, because
            // preparing the sequence applies them.
            m_llps = await mc.PrepareLowLagPhotoSequenceCaptureAsync(captureFormat);

            // Subscribe to events.
            m_llps.PhotoCaptured += LLPS_PhotoCaptured;
        }

        /// <summary>
        /// Starts capturing frames.
        /// </summary>
        /// <returns>Task.</returns>
        public override async Task StartCapturingAsync()
        {
            // Reset index
            lock (m_mutex)
            {
                // Reset under the same lock the PhotoCaptured handler uses, because that handler
                // increments the counter as photos arrive.
                m_index = 0;
            }

            // Start capturing
            TriggerCaptureStartingEvent(null);
            await m_llps.StartAsync();
            TriggerCaptureStartedEvent();
        }

        /// <summary>
        /// Stops capturing frames.
        /// </summary>
        /// <returns>Task.</returns>
        public override async Task StopCapturingAsync()
        {
            await m_llps.StopAsync();
        }

        /// <summary>
        /// Unloads the photo sensor.
        /// </summary>
        /// <returns>Task.</returns>
        public override async Task UnloadAsync()
        {
            await m_llps.FinishAsync();
        }

        /// <summary>
        /// Releases resources used by the instance of BurstLens.
        /// </summary>
        public override void Dispose()
        {
            // Assumes InitializeAsync has run, since m_llps is only assigned there.
            m_llps.PhotoCaptured -= LLPS_PhotoCaptured;
            m_llps = null;

            Camera = null;
        }

        #region Event handlers

        /// <summary>
        /// Each photo takes its index and advances the counter in one locked step. Overlapping
        /// callbacks therefore never share an index.
        /// </summary>
        private async void LLPS_PhotoCaptured(LowLagPhotoSequenceCapture sender, PhotoCapturedEventArgs e)
        {
            // Update and retrieve index in a thread-synchronized manner.
            uint index = 0;
            lock (m_mutex)
            {
                index = m_index;

                ++m_index;
            }

            // A thumbnail event is raised even when thumbnails are disabled. In that case Stream
            // is null and Width and Height stay 0.
            Frame thumbnail = new Frame();
            thumbnail.Stream = e.Thumbnail;
            thumbnail.Index = index;
            if (e.Thumbnail != null)
            {
                thumbnail.Width = e.Thumbnail.Width;
                thumbnail.Height = e.Thumbnail.Height;
            }

            TriggerThumbnailCapturedEvent(thumbnail);

            var frame = new Frame();
            frame.Stream = e.Frame;
            frame.Index = index;
            if (e.Frame != null)
            {
                frame.Width = e.Frame.Width;
                frame.Height = e.Frame.Height;
            }

            TriggerFrameCapturedEvent(frame);

            // Stop capturing when we have required amount of frames.
            if (index >= FRAME_MAX_INDEX)
            {
                await m_llps.StopAsync();

                TriggerCaptureStoppedEvent();
            }
        }

        #endregion


        protected void TriggerThumbnailCapturedEvent(Frame frame)
        {
            if (ThumbnailCaptured != null)
                ThumbnailCaptured(this, frame);
        }
    }
}
