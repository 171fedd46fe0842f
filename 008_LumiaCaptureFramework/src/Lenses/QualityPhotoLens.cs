using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;
using Windows.Storage.Streams;

namespace Lumia.CaptureFramework.Lenses
{
	// A lens intended for photo capture
	public class QualityPhotoLens : PhotoLens
	{
		private MediaCapture m_mediaCapture;

		public QualityPhotoLens(ICamera camera)
		{
			Camera = camera;
			m_mediaCapture = (MediaCapture)Camera.NativeDevice;
		}

		public async override Task InitializeAsync()
		{
			m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Photo;

			// Confirmation is only switched off where supported; setting it on an unsupported
			// control is skipped.
			if (m_mediaCapture.VideoDeviceController.PhotoConfirmationControl.Supported)
				m_mediaCapture.VideoDeviceController.PhotoConfirmationControl.Enabled = false;

			// The JPEG is captured at this resolution, and the frame later reports the same width
			// and height without reading them from the image.
			await Camera.SetPhotoCaptureResolutionAsync(CaptureResolution.Width, CaptureResolution.Height);
		}

		public async override Task StartCapturingAsync()
		{
			var args = new PhotoLensCaptureStartedEventArgs();

			args.CameraSensorLocation = Camera.Location;
			args.Orientation = Camera.Orientation;

			TriggerCaptureStartingEvent(args);

			var stream = new InMemoryRandomAccessStream();

			await m_mediaCapture.CapturePhotoToStreamAsync(ImageEncodingProperties.CreateJpeg(), stream);

			// Rewinds the stream so frame consumers read the JPEG from its start rather than from
			// the end where capture left it.
			stream.Seek(0);

			var frame = new Frame
			{
				Stream = stream,
				Width = CaptureResolution.Width,
				Height = CaptureResolution.Height,
			};

			TriggerFrameCapturedEvent(frame);
			TriggerCaptureStoppedEvent();
		}

		public override async Task StopCapturingAsync()
		{
			// we are already done...
		}

		public override async Task UnloadAsync()
		{
		}

		public override void Dispose()
		{
			m_mediaCapture = null;
			Camera = null;
		}
	}
}
