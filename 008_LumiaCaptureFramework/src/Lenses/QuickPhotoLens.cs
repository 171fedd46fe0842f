using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;

namespace Lumia.CaptureFramework.Lenses
{
    // A lens intended for photo capture
    public class QuickPhotoLens : PhotoLens
    {
        private MediaCapture m_mediaCapture;
        private LowLagPhotoCapture m_llp;

        public QuickPhotoLens(ICamera camera)
        {
            Camera = camera;
            m_mediaCapture = (MediaCapture)Camera.NativeDevice;
        }

        public override async Task InitializeAsync()
        {
            m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Photo;

            // Note, we don't set/check the resolution
            m_llp = await m_mediaCapture.PrepareLowLagPhotoCaptureAsync(ImageEncodingProperties.CreateJpeg());
        }

        public override async Task StartCapturingAsync()
        {
            // Triggers
            // This doesn't snap the sensor orientation or FOV. It cannot be used to such.
            TriggerCaptureStartingEvent(null);
            TriggerCaptureStartedEvent();

            // Requires InitializeAsync to have prepared the low-lag capture first, otherwise this
            // field is still null.
            var photo = await m_llp.CaptureAsync();

            var frame = new Frame();

            frame.Stream = photo.Frame;

            // Width and height stay at their defaults when the captured frame is null, while the
            // frame still carries that null stream.
            if (photo.Frame != null)
            {
                frame.Width = photo.Frame.Width;
                frame.Height = photo.Frame.Height;
            }

            TriggerFrameCapturedEvent(frame);
            TriggerCaptureStoppedEvent();
        }

        public async override Task StopCapturingAsync()
        {
        }

        public async override Task UnloadAsync()
        {
            // Releases the low-lag capture prepared in InitializeAsync; calling this before
            // initialization has nothing to finish.
            await m_llp.FinishAsync();
        }

        public override void Dispose()
        {
            Camera = null;
            m_mediaCapture = null;
        }
    }
}
