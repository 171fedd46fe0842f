namespace Lumia.CaptureFramework.Lenses
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using Lumia.CaptureFramework.Cameras;

    using Windows.Media.Capture;
    using Windows.Media.Devices;
    using Windows.Media.MediaProperties;

    /// <summary>
    /// Records one camera stream to File as MP4, tagging the rotation so players show it upright.
    /// </summary>
    public class MonoVideoLens : VideoLens
    {
        private MediaCapture m_mediaCapture;
        private LowLagMediaRecording m_llmr;
        private readonly Guid MF_MT_VIDEO_ROTATION = new Guid("{C380465D-2271-428C-9B83-ECEA3B4A85C1}" /* MF_MT_VIDEO_ROTATION */);

        public MonoVideoLens(ICamera camera)
        {
            this.Camera = camera;
        }

        public override async Task InitializeAsync()
        {
            this.m_mediaCapture = (MediaCapture)this.Camera.NativeDevice;
            // Video use is set before applying the capture setting, then re-chosen once the frame
            // rate is known.
            this.m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Video;

            await this.Camera.SetVideoCaptureSettingAsync(this.CaptureSettingId);
          
            // A 24 fps setting switches the controller to photo use; every other rate keeps video
            // use.
            if (this.Camera.VideoCaptureSettings.FrameRate.Numerator == 24)
            {
                this.m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Photo;
            }
            else
            {
                this.m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Video;
            }
        }

        public override async Task StartCapturingAsync()
        {
            var orientation = this.Camera.Orientation;
            var captureStartingEventArgs = new VideoLensCaptureStartedEventArgs { Orientation = orientation };
            this.TriggerCaptureStartingEvent(captureStartingEventArgs);

            var encodingProfile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.Auto);

            // Encoding parameters needs to be set prior to PrepareLowLagRecordToStorageFileAsync
            this.SetVideoRotationAngle(encodingProfile, orientation);

            // The profile must carry the rotation before this call, since preparing fixes the
            // encoding parameters.
            this.m_llmr = await this.m_mediaCapture.PrepareLowLagRecordToStorageFileAsync(encodingProfile, this.File);
            await this.m_llmr.StartAsync();

            this.TriggerCaptureStartedEvent();
        }

        public override async Task StopCapturingAsync()
        {
            // StopAsync ends recording and FinishAsync releases the prepared session; calling this
            // before a start leaves m_llmr null.
            await this.m_llmr.StopAsync();
            await this.m_llmr.FinishAsync();

            this.TriggerCaptureStoppedEvent();
        }

        public override Task UnloadAsync()
        {
            // Nothing here really..
            return Task.FromResult(true);
        }

        public override void Dispose()
        {
            this.Camera = null;
            this.m_mediaCapture = null;
        }

        private void SetVideoRotationAngle(MediaEncodingProfile encodingProfile, CameraOrientation cameraOrientation)
        {
            uint outAngle = ConvertCameraOrientationToVideoRotationAngle(cameraOrientation, this.Camera.Location);

            // The angle is written as a media type attribute on the video stream, so it rides in
            // the MP4 rather than rotating pixels.
            encodingProfile.Video.Properties[this.MF_MT_VIDEO_ROTATION] = outAngle;
        }

        /// <summary>
        /// Front sensors swap 90 and 270 because their image is mirrored; for example Clockwise90
        /// gives 90 on the back sensor and 270 on the front. None, 180 and unlisted values need no
        /// swap.
        /// </summary>
        private uint ConvertCameraOrientationToVideoRotationAngle(CameraOrientation orientation, CameraSensorLocation cameraSensorLocation)
        {
            uint angle = 0;

            switch (orientation)
            {
                case CameraOrientation.None:
                    angle = 0;
                    break;
                case CameraOrientation.Clockwise90:
                    angle = (cameraSensorLocation == CameraSensorLocation.Back) ? 90 : (uint)270;
                    break;
                case CameraOrientation.Clockwise180:
                    angle = 180;
                    break;
                case CameraOrientation.Clockwise270:
                    angle = (cameraSensorLocation == CameraSensorLocation.Back) ? (uint)270 : 90;
                    break;
            }

            return angle;
        }
    }
}
