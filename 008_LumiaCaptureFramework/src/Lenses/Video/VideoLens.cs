using System;
using System.Linq;

using System.Threading.Tasks;
using Windows.Media.Devices;
using Windows.Foundation;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Lenses.Video;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Media;

namespace Lumia.CaptureFramework.Lenses.Video
{
    /// <summary>
    /// Video lens that records to File with a rotation property in the encoding profile, so
    /// playback matches the device orientation at the moment recording starts.
    /// </summary>
    public class VideoLens : IVideoLens
    {
        private MediaCapture m_mediaCapture;
        /// <summary>
        /// Media Foundation attribute key for video rotation; the profile's video properties take
        /// it as a uint angle in degrees.
        /// </summary>
        private readonly Guid MF_MT_VIDEO_ROTATION = new Guid("{C380465D-2271-428C-9B83-ECEA3B4A85C1}");
        /// <summary>
        /// Set by StartCapturingAsync; StopCapturingAsync uses it, so calling stop before any start
        /// fails on null.
        /// </summary>
        private LowLagMediaRecording m_llmr;

        public ICamera Camera {get; set;}

        public Resolution CaptureResolution 
        { 
            get { return Camera.VideoCaptureSettings.Resolution; }
            // The setter ignores the value; the resolution always comes from the camera's current
            // video capture settings.
            set { }
        }

        public FrameRate FrameRate 
        {
            get { return Camera.VideoCaptureSettings.FrameRate; }
            // The setter ignores the value; the frame rate always comes from the camera's current
            // video capture settings.
            set { }
        }

        /// <summary>
        /// Id of the capture setting to be used when doing the capture operation.    
        /// </summary>
        public int CaptureSettingId { get; set; }

        /// <summary>
        /// Temporary file used in capture operations.
        /// </summary>
        public IStorageFile File { get; set; }

        public bool SurroundCapture { get; set; }
        /// <summary>
        /// Event that is raised before video capture will be started.
        /// The event arguments carry the camera orientation used for the capture.
        /// </summary>
        public event EventHandler CaptureStarting;

        /// <summary>
        /// Event that is fired when video capture is started.
        /// </summary>
        public event EventHandler CaptureStarted;

        /// <summary>
        /// Event that is fired when video capture is stopped.
        /// </summary>
        public event EventHandler CaptureStopped;

        /// <summary>
        /// Event that is fired when the file size reaches the defined threshold.
        /// </summary>
        public event EventHandler FileSizeThresholdEvent;
        
        /// <summary>
        /// Creates a new instance of VideoLens.
        /// </summary>
        /// <param name="camera">Camera that will be used with VideoLens</param>
        public VideoLens(ICamera camera)
        {
            this.Camera = camera;
        }

        /// <summary>
        /// Initializes the lens by taking the native capture device from the camera
        /// and applying the selected video capture setting.
        /// </summary>
        public async Task InitializeAsync()
        {
            // The cast throws if the camera's native device is not a MediaCapture. Every later
            // capture call uses this instance.
            m_mediaCapture = (MediaCapture)this.Camera.NativeDevice;
            // Tells the device controller the capture is for video before the capture setting is
            // applied.
            m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Video;
            
            await Camera.SetVideoCaptureSettingAsync(CaptureSettingId);
        }

        /// <summary>
        /// Starts capturing a video.
        /// </summary>
        public async Task StartCapturingAsync()
        {
            // Read once so the CaptureStarting event and the rotation written to the file use the
            // same orientation.
            CameraOrientation orientation = Camera.Orientation;
            if (CaptureStarting != null)
            {
                CaptureStarting(this, new VideoLensCaptureStartedEventArgs { Orientation = orientation });
            }

            // Auto quality lets the encoder follow the capture setting chosen during
            // initialization.
            MediaEncodingProfile _profile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.Auto);
            SetVideoRotationAngle(_profile, orientation);

            // File must be set before this call; the recording is written to it.
            m_llmr = await m_mediaCapture.PrepareLowLagRecordToStorageFileAsync(_profile, this.File);
            await m_llmr.StartAsync();

            if (CaptureStarted != null)
            {
                // Unlike CaptureStarting, this event carries no arguments.
                CaptureStarted(this, null);
            }


        }

        /// <summary>
        /// Stops active capture operation.
        /// </summary>
        public async Task StopCapturingAsync()
        {
            // The recording is stopped before being finished; FinishAsync releases the low-lag
            // recording after the stop.
            await m_llmr.StopAsync();
            await m_llmr.FinishAsync();
            
            if (CaptureStopped != null)
            {
                CaptureStopped(this, null);
            }
        }



        /// <summary>
        /// Unloads the lens.
        /// </summary>
        public async Task UnloadAsync()
        {

        }

        public void Dispose()
        {
            // References are dropped only; the camera and the capture device stay open and belong
            // to their owner.
            Camera = null;
            m_mediaCapture = null;
        }

        private void SetVideoRotationAngle(MediaEncodingProfile encodingProfile, CameraOrientation cameraOrientation)        
        {
            var angle = this.ConvertCameraOrientationToVideoRotationAngle(cameraOrientation, Camera.Location);
            encodingProfile.Video.Properties[MF_MT_VIDEO_ROTATION] = angle;
        }

        /// <summary>
        /// Maps orientation to degrees. The back camera keeps the turn direction: Clockwise90 gives
        /// 90. The front camera is mirrored, so the 90 and 270 cases swap: Clockwise90 gives 270.
        /// None and 180 are the same for both sensors.
        /// </summary>
        private uint ConvertCameraOrientationToVideoRotationAngle(CameraOrientation orientation, CameraSensorLocation cameraSensorLocation)
        {
            // Any orientation value not named below also leaves the angle at 0.
            uint angle = 0;

            switch(orientation) 
            {
                case CameraOrientation.None:
                    angle = 0;
                    break;
                case CameraOrientation.Clockwise90:
                    angle = (cameraSensorLocation == CameraSensorLocation.Back) ? 90u : 270u;
                    break;
                case CameraOrientation.Clockwise180:
                    angle = 180;
                    break;
                case CameraOrientation.Clockwise270:
                    angle = (cameraSensorLocation == CameraSensorLocation.Back) ? 270u : 90u;
                    break;
            }
            return angle;
        }
    }
}
