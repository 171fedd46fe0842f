using System;
using System.Threading.Tasks;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Lenses.Photo
{
    /// <summary>
    /// Burst photo lens: takes up to ten photos per start at no more than four per second and
    /// reports each photo, an optional thumbnail, and capture start and stop.
    /// </summary>
    public class BurstLens : IPhotoLens, ILens, IDisposable
    {
        private LowLagPhotoSequenceCapture m_llps;
        private uint m_index;
        /// <summary>
        /// Upper limit on photos per second, reduced to the device maximum if that is lower.
        /// </summary>
        private const uint FRAME_RATE = 4;
        /// <summary>
        /// Capture stops after the photo with this zero-based index, so one burst gives ten photos.
        /// </summary>
        private const uint FRAME_MAX_INDEX = 9;

        public event EventHandler CaptureStarting;
        public event EventHandler CaptureStarted;
        public event EventHandler CaptureStopped;
        public event EventHandler<Frame> FrameCaptured;
        public event EventHandler<Frame> ThumbnailCaptured;

        /// <summary>
        /// Gets or sets the camera for the lens.
        /// </summary>
        public ICamera Camera { get; set; }

        public Resolution CaptureResolution { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BurstLens"/> is preview
        /// frame is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [preview frame enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool ThumbnailCaptureEnabled { get; set; }
        /// <summary>
        /// Guards m_index, which the start call resets and the photo callback reads and advances.
        /// </summary>
        private object m_mutex = new object();

        public BurstLens(ICamera camera) {
            Camera = camera;
            ThumbnailCaptureEnabled = true;
        }

        /// <summary>
        /// CaptureResolution and ThumbnailCaptureEnabled must be set before this call; changing
        /// them later has no effect until it runs again.
        /// </summary>
        public async Task InitializeAsync() {
            var device = (MediaCapture) Camera.NativeDevice;
            // Photo confirmation is turned off when supported and the device is set for photo use
            // before the sequence is prepared.
            device.VideoDeviceController.PrimaryUse = CaptureUse.Photo;

            if (device.VideoDeviceController.PhotoConfirmationControl.Supported)
                device.VideoDeviceController.PhotoConfirmationControl.Enabled = false;
            await Camera.SetPhotoCaptureResolutionAsync(CaptureResolution.Width, CaptureResolution.Height);
            var control = device.VideoDeviceController.LowLagPhotoSequence;
            control.PhotosPerSecondLimit = Math.Min(FRAME_RATE, control.MaxPhotosPerSecond);
            if (ThumbnailCaptureEnabled) {
                control.ThumbnailEnabled = true;
                control.ThumbnailFormat = MediaThumbnailFormat.Bgra8;
                // Thumbnails are sized to the preview width so they can be shown in place of the
                // preview.
                control.DesiredThumbnailSize = (uint)Camera.PreviewResolution.Width;
            }

            var imageProperties = ImageEncodingProperties.CreateJpeg();
            m_llps = await device.PrepareLowLagPhotoSequenceCaptureAsync(imageProperties);
            // Handler is attached after preparation; Dispose detaches it from the same object.
            m_llps.PhotoCaptured += LLPS_PhotoCaptured;
        }

        public async Task StartCapturingAsync() {
            lock (m_mutex) {
                // Reset before starting so the first photo of every burst has index 0.
                m_index = 0;
            }

            if (CaptureStarting != null) CaptureStarting(this, null);

            await m_llps.StartAsync();

            if(CaptureStarted != null) CaptureStarted(this, null);
        }

        /// <summary>
        /// Each photo takes its index under the lock, so two callbacks never get the same number.
        /// </summary>
        async void LLPS_PhotoCaptured(LowLagPhotoSequenceCapture sender, PhotoCapturedEventArgs e) {

            uint index = 0;
            lock (m_mutex) {
                index = m_index;
                ++m_index;
            }

            // Thumbnail is raised even when the event gives none; Stream is then null and Width
            // and Height keep their defaults.
            if (ThumbnailCaptured != null) {
                var thumbnail = new Frame {Stream = e.Thumbnail, Index = index};
                if (e.Thumbnail != null) {
                    thumbnail.Width = e.Thumbnail.Width;
                    thumbnail.Height = e.Thumbnail.Height;
                }
                ThumbnailCaptured(this, thumbnail);
            }

            if (FrameCaptured != null) {

                var frame = new Frame();
                frame.Stream = e.Frame;
                frame.Index = index;
                if (e.Frame != null) {
                    frame.Width = e.Frame.Width;
                    frame.Height = e.Frame.Height;
                }
                FrameCaptured(this, frame);
            }

            // Once the tenth photo is reported, capture stops and CaptureStopped is raised; a
            // manual StopCapturingAsync does not raise it.
            if (index >= FRAME_MAX_INDEX) {
                await m_llps.StopAsync();
                if (CaptureStopped != null) CaptureStopped(this, null);
            }
        }

        /// <summary>
        /// Asynchronously stops capturing frames.
        /// </summary>
        public async Task StopCapturingAsync() {
            await m_llps.StopAsync();
        }

        /// <summary>
        /// Uninitializes the lens asynchronously.
        /// </summary>
        public async Task UnloadAsync() {
            // Releases the prepared sequence; InitializeAsync must run again before another burst.
            await m_llps.FinishAsync();
        }

        /// <summary>
        /// Disposes the lens and releases resources.
        /// </summary>
        public void Dispose() {
            m_llps.PhotoCaptured -= LLPS_PhotoCaptured; 
            m_llps = null;
            Camera = null;
        }
    }
}
