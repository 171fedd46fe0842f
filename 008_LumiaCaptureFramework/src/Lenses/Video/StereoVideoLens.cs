using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Media;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Native.StereoVideo;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;
using Windows.Storage;
using MuxerRt;
using EardRt;

namespace Lumia.CaptureFramework.Lenses.Video
{
    /// <summary>
    /// Video lens for recording of 3.5k video and with stereo audio
    /// </summary>
    public class StereoVideoLens : IVideoLens
    {
        private const int BFRAMES_COUNT = 2;
        private readonly Guid BFRAMES_PROPERTY_ID = new Guid("8d390aac-dc5c-4200-b57f-814d04babab2");
        /// <summary>
        /// Bitrates are in bits per second using binary megabits, for example 9 * 1024 * 1024 =
        /// 9,437,184. The trailing comments give the megabit figure.
        /// </summary>
        private const int BIT_RATE_720P = 9437184;   // 9.0Mbps
        private const int BIT_RATE_1080P = 18874368; // 18.0Mbps
        /// <summary>
        /// The 1440p figure is 34 * 1024 * 1024 = 35,651,584, although it is named by its
        /// resolution rather than its rate.
        /// </summary>
        private const int BIT_RATE_1440P = 35651584; // 34.0Mbps

        /// <summary>
        /// The 4:3 2160p mode gets the same 50 Mbps as 16:9 at 25 fps, with no frame-rate split.
        /// </summary>
        private const int BIT_RATE_2160P_4_3 = 52428800; // 50.0Mbps
        private const int BIT_RATE_2160P_24FPS = 48234496; // 46.0Mbps
        private const int BIT_RATE_2160P_25FPS = 52428800; // 50.0Mbps
        private const int BIT_RATE_2160P_30FPS = 62914560; // 60.0Mbps
        /// <summary>
        /// Widths identify the non-HD modes in CreateMediaEncodingProfile, so each must match the
        /// camera's reported width exactly.
        /// </summary>
        private const int WIDTH_1440P = 2560;
        private const int WIDTH_2160P_4_3 = 2880;
        private const int WIDTH_2160P_16_9 = 3840;
        private const int FPS_24 = 24;
        private const int FPS_25 = 25;
        private const int FPS_30 = 30;
        private MediaCapture m_mediaCapture = null; 
        private LowLagMediaRecording m_llmr = null;
        private Muxer m_muxer = null;
        private VideoSink m_videoSink = null;
        private EnhancedAudioRecordingDevice m_audioCaptureDevice1 = null;
        private EnhancedAudioRecordingDevice m_audioCaptureDevice2 = null;
        private LowFrequencyPresetType m_lowFrequencyProfile = LowFrequencyPresetType.LowFrequencyPresetNone;
        private int m_audioTrack1 = 0;
        private int m_audioTrack2 = 0;
        private int m_videoTrack = 0;
        private int m_orientation = 0;
        private bool m_usingDualTrackCapture = false;
        private bool m_directionalCapture = false;

        #region IVideoLens members

        public event EventHandler CaptureStarting;
        public event EventHandler CaptureStarted;
        public event EventHandler CaptureStopped;

        public ICamera Camera { get; set; }
        public IStorageFile File { get; set; }
        public Resolution CaptureResolution { get { return this.Camera.VideoCaptureSettings.Resolution; } set { } }
        public FrameRate FrameRate { get { return Camera.VideoCaptureSettings.FrameRate; } set { } }
        public int CaptureSettingId { get; set; }
        public bool SurroundCapture { get; set; }

        #endregion IVideoLens members

        public event EventHandler FileSizeThresholdEvent;

        public StereoVideoLens(ICamera camera)
        {
            this.Camera = camera;
            m_videoSink = null;
            m_usingDualTrackCapture = false;
            m_lowFrequencyProfile = LowFrequencyPresetType.LowFrequencyPresetNone;
            SurroundCapture = false;
            m_directionalCapture = false;
        }

        /// <summary>
        /// Initialize the lens
        /// </summary>
        public async Task InitializeAsync()
        {
            m_mediaCapture = (MediaCapture)Camera.NativeDevice;
            await Camera.SetVideoCaptureSettingAsync(CaptureSettingId);
            // A 24 fps setting makes the controller use Photo as its primary use, and every other
            // rate uses Video. The capture setting has to be applied first, because FrameRate
            // reads it back from the camera.
            if (FrameRate.Numerator == FPS_24)
            {
                m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Photo;
            }
            else
            {
                m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Video;
            }

            // The muxer and both audio devices are created here and reused on every start. They
            // are only disposed in Dispose, so InitializeAsync must run before
            // StartCapturingAsync.
            m_muxer = new Muxer();
            m_audioCaptureDevice1 = new EnhancedAudioRecordingDevice();
            m_audioCaptureDevice2 = new EnhancedAudioRecordingDevice();
        }

        /// <summary>
        /// Start capturing video
        /// </summary>
        public async Task StartCapturingAsync()
        {
            // With no target file the call does nothing, and it also does nothing when a sink
            // already exists, so a second start during a recording is ignored.
            if (File == null || m_videoSink != null)
            {
                return;
            }

            try
            {
                if (this.CaptureStarting != null)
                {
                    CaptureStarting(this, null);
                }

                // Orientation must be set before the audio device and muxer are initialized,
                // because the muxer's video track takes m_orientation from this call.
                SetVideoAndAudioOrientation(Camera.Orientation);

                // The order is audio devices, muxer tracks, audio start, then video. Tracks have
                // to exist before devices get their handles, and the file is open before any audio
                // starts.
                int result = InitializeAudioCaptureDevice();
                if (result != 0)
                {
                    throw new Exception(string.Format("Audio Capture Devices initialization error {0}", result));    
                }

                result = InitializeMuxer();
                if (result != 0)
                {
                    throw new Exception(string.Format("Muxer open error {0}", result));
                }

                result = StartAudioCaptureDevices();
                if (result != 0)
                {
                    throw new Exception(string.Format("Muxer open error {0}", result));
                }

                try
                {
                    await StartVideoSinkAsync();
                }
                catch
                {
                    StopAudioCaptureDevices();
                    UnInitializeMuxer();
                    UnInitializeAudioCaptureDevices();
                    throw;
                }

                if (this.CaptureStarted != null)
                {
                    this.CaptureStarted(this, null);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Stop capturing video
        /// </summary>
        public async Task StopCapturingAsync()
        {
            // This returns early when neither the sink nor the recording is alive, so a repeated
            // stop, or a stop from Dispose after a stop, does nothing.
            if (m_videoSink == null && m_llmr == null)
            {
                return;
            }

            try
            {
                // Video stops first so that no more frames reach the muxer. Audio stops next, and
                // only then are the file closed and the tracks released.
                await StopVideoSinkAsync();

                int result = StopAudioCaptureDevices();
                if (result != 0)
                {
                    throw new Exception(string.Format("Audio capture stop error {0}", result));
                }

                result = UnInitializeMuxer();
                if (result != 0)
                {
                    throw new Exception(string.Format("Muxer uninitialization error {0}", result));
                }

                UnInitializeAudioCaptureDevices();

                if (this.CaptureStopped != null)
                {
                    this.CaptureStopped(this, null);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Unload the lens
        /// </summary>
        public async Task UnloadAsync()
        {
        }

        /// <summary>
        /// Dispose the lens
        /// </summary>
        public async void Dispose()
        {
            // Camera and capture are cleared before stopping. Because this is async void, the
            // caller gets no completion and no exception, and any stop failure is swallowed.
            this.Camera = null;
            m_mediaCapture = null;

            try
            {
                await StopCapturingAsync();
            }
            catch
            {
            }
            finally
            {
                // The devices and muxer are disposed even when stopping throws.
                DisposeAudioCaptureDevices();
                DisposeMuxer();
            }
        }

        /// <summary>
        /// Event handler of event specifying that video file size threshold has been reached
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void FileSizeThresholdReached(object sender, object e)
        {
            if (FileSizeThresholdEvent != null)
            {
                FileSizeThresholdEvent(this, null);
            }
        }

        /// <summary>
        /// Set video and audio orientation
        /// </summary>
        /// <param name="orientation">Camera orientation</param>
        private void SetVideoAndAudioOrientation(CameraOrientation orientation)
        {
            switch (orientation)
            {
                case CameraOrientation.None:
                    m_orientation = 0;
                    // The secondary camera records audio rotated 180 degrees relative to the
                    // primary when no orientation is given.
                    m_audioCaptureDevice1.RecordingOrientation = Camera.Location == CameraSensorLocation.Back ? RecordingOrientationType.Clockwise0 : RecordingOrientationType.Clockwise180;
                break;
                case CameraOrientation.Clockwise90:
                    // For the secondary camera, 90 and 270 swap in the video orientation. The
                    // audio orientation stays Clockwise90 for both.
                    m_orientation = Camera.Location == CameraSensorLocation.Back ? 90 : 270;
                    m_audioCaptureDevice1.RecordingOrientation = RecordingOrientationType.Clockwise90;
                break;
                case CameraOrientation.Clockwise180:
                    m_orientation = 180;
                    m_audioCaptureDevice1.RecordingOrientation = Camera.Location == CameraSensorLocation.Back ? RecordingOrientationType.Clockwise180 : RecordingOrientationType.Clockwise0;
                break;
                case CameraOrientation.Clockwise270:
                    m_orientation = Camera.Location == CameraSensorLocation.Back ? 270 : 90;
                    m_audioCaptureDevice1.RecordingOrientation = RecordingOrientationType.Clockwise90;
                break;
                default:
                    // Unknown orientations leave m_orientation at its previous value and set only
                    // the audio orientation.
                    m_audioCaptureDevice1.RecordingOrientation = Camera.Location == CameraSensorLocation.Back ? RecordingOrientationType.Clockwise0 : RecordingOrientationType.Clockwise180;
                break;
            }
        }

        /// <summary>
        /// Initialize the audio capturing device
        /// </summary>
        private int InitializeAudioCaptureDevice()
        {
            DeviceType audioDeviceType = DeviceType.DeviceSpecific;
            EncodingType encodingType = EncodingType.EncodingSpecific;

            // Dual-track capture is enabled whenever surround is requested and supported, even if
            // neither surround encoding is found below. In that case device 1 falls back to the
            // device-specific defaults.
            if (SurroundCapture == true && IsSurroundCaptureSupported())
            {
                m_usingDualTrackCapture = true;

                // SurroundStereo is preferred over SurroundAcc when both are offered.
                if ((m_audioCaptureDevice1.SupportedDeviceTypes(encodingType) & DeviceType.Surround) != 0)
                {
                    if ((m_audioCaptureDevice1.SupportedEncodingTypes(DeviceType.Surround) & EncodingType.SurroundStereo) != 0)
                    {
                        audioDeviceType = DeviceType.Surround;
                        encodingType = EncodingType.SurroundStereo;
                    }
                    else if ((m_audioCaptureDevice1.SupportedEncodingTypes(DeviceType.Surround) & EncodingType.SurroundAcc) != 0)
                    {
                        audioDeviceType = DeviceType.Surround;
                        encodingType = EncodingType.SurroundAcc;
                    }
                }
            }

            // A failure here throws instead of returning a code, so the caller's check on the
            // return value only sees failures that come from nowhere else.
            int result = m_audioCaptureDevice1.Initialize(audioDeviceType, encodingType);

            if (result != 0)
            {
                throw new Exception(string.Format("Audio initialization error {0}", result));
            }

            // The second track always records built-in stereo alongside the surround track.
            if (m_usingDualTrackCapture == true)
            {
                audioDeviceType = DeviceType.Builtin;
                encodingType = EncodingType.Stereo;
                result = m_audioCaptureDevice2.Initialize(audioDeviceType, encodingType);
                if (result != 0)
                {
                    throw new Exception(string.Format("Audio initialization error {0}", result));
                }
            }

            // The low-frequency preset and directional flag are applied only when the hardware
            // reports support. Otherwise they are silently ignored.
            if (m_audioCaptureDevice1.IsLowFrequencyPresetSupported() == true)
            {
                m_audioCaptureDevice1.LowFrequencyPreset = m_lowFrequencyProfile;
            }
            if (m_audioCaptureDevice1.IsDirectionalCaptureSupported() == true)
            {
                m_audioCaptureDevice1.DirectionalCapture = m_directionalCapture;
            }
            return result;
        }

        /// <summary>
        /// Initialize the muxer
        /// </summary>
        private int InitializeMuxer()
        {
            int result = 0;
            result = m_muxer.Initialize();
            if (result != 0)
            {
                return result;
            }

            // Track handles from the muxer are handed to the audio devices, so each device writes
            // into its own track. Device 2 gets one only in dual-track mode.
            result = m_muxer.CreateAudioTrack(out m_audioTrack1);
            if (result != 0)
            {
                return result;
            }

            result = m_audioCaptureDevice1.SetAudioTrackHandle(m_audioTrack1);
            if (result != 0)
            {
                return result;
            }

            if (m_usingDualTrackCapture == true)
            {
                result = m_muxer.CreateAudioTrack(out m_audioTrack2);
                if (result != 0)
                {
                    return result;
                }

                result = m_audioCaptureDevice2.SetAudioTrackHandle(m_audioTrack2);
                if (result != 0)
                {
                    return result;
                }
            }
            // Height is read from CaptureResolution a second time, and both values come from the
            // camera's current setting.
            VideoFormat videoFormat = default(VideoFormat);

            // Create video track with specific resolution, framerate, orientation and encoding type
            videoFormat.frameRate = FrameRate.FPS;

            Resolution resolution = CaptureResolution;          
            videoFormat.width = resolution.Width;
            videoFormat.height = CaptureResolution.Height;
            // Orientation is in degrees: 0, 90, 180 or 270.
            videoFormat.orientation = (uint) m_orientation;

            result = m_muxer.CreateVideoTrack(videoFormat, out m_videoTrack);
            if (result != 0)
            {
                return result;
            }

            // Initialize muxer with specific file and start writing media into it
            result = m_muxer.OpenFile(File.Path);
            if (result != 0)
            {
                return result;
            }

            // Setting file size threshold to C: drive case
            if (File.Path.StartsWith("c:") || File.Path.StartsWith("C:"))
            {
                // A threshold of 0 is passed for paths on the C: drive, and the handler is
                // detached so no threshold event is raised for files there.
                m_muxer.SetFileSizeThreshold(0);

                m_muxer.FileSizeThresholdReached -= this.FileSizeThresholdReached;
            }
            else
            {
                // 4 GB minus a 50 MB safety margin
                m_muxer.SetFileSizeThreshold(4096uL * 1024uL * 1024uL - 50uL * 1024uL * 1024uL);

                // The handler is attached on every start and detached in UnInitializeMuxer, so
                // each recording holds one subscription at most.
                m_muxer.FileSizeThresholdReached += this.FileSizeThresholdReached;
            }

            return result;
        }

        /// <summary>
        /// Start the audio capture devices
        /// </summary>
        private int StartAudioCaptureDevices()
        {
            int result = 0;
            result = m_audioCaptureDevice1.Start();
            if (result != 0)
            {
                // Audio failures close the file opened by InitializeMuxer. If device 2 fails,
                // device 1 is stopped first so that it does not keep writing.
                m_muxer.CloseFile();
                return result;
            }

            if (m_usingDualTrackCapture == true)
            {
                result = m_audioCaptureDevice2.Start();
                if (result != 0)
                {
                    m_audioCaptureDevice1.Stop();
                    m_muxer.CloseFile();
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Start the video sink device
        /// </summary>
        private async Task StartVideoSinkAsync()
        {
            try
            {
                // Create VideoSink object which acts as a video IMediaExtension sink
                m_videoSink = new VideoSink();
                // The sink receives only the video part of the profile along with the muxer's
                // video track. The profile's audio is null, because audio reaches the muxer from
                // the audio devices instead.
                MediaEncodingProfile mediaEncodingProfile = CreateMediaEncodingProfile();

                // Initialize video sink defining media properties and track number
                var mediaExtension = await m_videoSink.InitializeAsync(mediaEncodingProfile.Video, m_videoTrack);

                // Create low lag media recording using media capture object advanced capture - use video sink
                m_llmr = await m_mediaCapture.PrepareLowLagRecordToCustomSinkAsync(mediaEncodingProfile, mediaExtension);

                // Start the low lag media recording
                await m_llmr.StartAsync();
            }
            catch (Exception ex)
            {
                // On any failure the sink is disposed and cleared so that a later start is not
                // blocked by the m_videoSink check.
                this.CleanupVideoSink();
                throw ex;
            }
        }

        /// <summary>
        /// Stop the audio capture devices
        /// </summary>
        private int StopAudioCaptureDevices()
        {
            int result = 0;
            result = m_audioCaptureDevice1.Stop();
            if (result != 0)
            {
                return result;
            }

            if (m_usingDualTrackCapture == true)
            {
                result = m_audioCaptureDevice2.Stop();
                if (result != 0)
                {
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// Stop the video sink device
        /// </summary>
        private async Task StopVideoSinkAsync()
        {
            try
            {
                if (m_llmr != null)
                {
                    await m_llmr.StopAsync();
                    // FinishAsync follows StopAsync to release the low-lag recording. The sink is
                    // cleaned up in finally even when either call throws.
                    await m_llmr.FinishAsync();
                    m_llmr = null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.CleanupVideoSink();
            }
        }

        /// <summary>
        /// Uninitialize the muxer
        /// </summary>
        private int UnInitializeMuxer()
        {
            // The handler is detached before closing, so no threshold event arrives during
            // teardown.
            m_muxer.FileSizeThresholdReached -= this.FileSizeThresholdReached;

            int result = m_muxer.CloseFile();

            // Each device drops its track handle before the muxer releases that track.
            m_audioCaptureDevice1.RemoveAudioTrack();
            m_muxer.ReleaseAudioTrack(m_audioTrack1);

            if (m_usingDualTrackCapture == true)
            {
                m_audioCaptureDevice2.RemoveAudioTrack();
                m_muxer.ReleaseAudioTrack(m_audioTrack2);
            }

            m_muxer.ReleaseVideoTrack(m_videoTrack);
            m_muxer.Uninitialize();

            return result;
        }

        /// <summary>
        /// UnInitialize the audio capture device
        /// </summary>
        private void UnInitializeAudioCaptureDevices()
        {
            m_audioCaptureDevice1.Uninitialize();
            if (m_usingDualTrackCapture == true)
            {
                m_audioCaptureDevice2.Uninitialize();
            }
        }

        /// <summary>
        /// Cleanup video sink
        /// </summary>
        private void CleanupVideoSink()
        {
            if (m_videoSink != null)
            {
                m_videoSink.Dispose();
                m_videoSink = null;
            }
        }
        
        /// <summary>
        /// Dispose audio capture devices
        /// </summary>
        private void DisposeAudioCaptureDevices()
        {
            if (m_audioCaptureDevice1 != null)
            {
                m_audioCaptureDevice1.Dispose();
                m_audioCaptureDevice1 = null;
            }
            if (m_audioCaptureDevice2 != null)
            {
                m_audioCaptureDevice2.Dispose();
                m_audioCaptureDevice2 = null;
            }
        }

        /// <summary>
        /// Dispose muxer
        /// </summary>
        private void DisposeMuxer()
        {
            if (m_muxer != null)
            {
                m_muxer.Dispose();
                m_muxer = null;
            }
        }

        /// <summary>
        /// Check whether playback surround capture is supported by the hw of the device
        /// </summary>
        /// <returns></returns>
        private bool IsSurroundCaptureSupported()
        {
            // Surround support is probed across all encodings. Only the bit for
            // DeviceType.Surround is tested.
            return !((int)DeviceType.Surround & (int)m_audioCaptureDevice1.SupportedDeviceTypes(EncodingType.EncodingAll)).Equals(0); 
        }

        private MediaEncodingProfile CreateMediaEncodingProfile()
        {
            MediaEncodingProfile mediaEncodingProfile;

            // 1080p and 720p use the built-in quality presets. Other resolutions take the Auto
            // preset with explicit width and height, and the bitrate is keyed on width.
            if (CaptureResolution == Resolution.HD1080p)
            {
                mediaEncodingProfile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.HD1080p);
                mediaEncodingProfile.Video.Bitrate = BIT_RATE_1080P;
            }
            else if (CaptureResolution == Resolution.HD720p)
            {
                mediaEncodingProfile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.HD720p);
                mediaEncodingProfile.Video.Bitrate = BIT_RATE_720P;
            }
            else
            {
                mediaEncodingProfile = MediaEncodingProfile.CreateMp4(VideoEncodingQuality.Auto);

                mediaEncodingProfile.Video.Width = Camera.VideoCaptureSettings.Resolution.Width;
                mediaEncodingProfile.Video.Height = Camera.VideoCaptureSettings.Resolution.Height;

                switch (mediaEncodingProfile.Video.Width)
                {
                    case WIDTH_1440P:
                        mediaEncodingProfile.Video.Bitrate = BIT_RATE_1440P;
                        break;
                    case WIDTH_2160P_4_3:
                        mediaEncodingProfile.Video.Bitrate = BIT_RATE_2160P_4_3;
                        break;
                    case WIDTH_2160P_16_9:
                        // A 3840 width at a rate other than 24, 25 or 30 keeps the Auto preset's
                        // bitrate. The same applies to widths not listed here.
                        switch (FrameRate.Numerator)
                        {
                            case FPS_24:
                                mediaEncodingProfile.Video.Bitrate = BIT_RATE_2160P_24FPS;
                                break;
                            case FPS_25:
                                mediaEncodingProfile.Video.Bitrate = BIT_RATE_2160P_25FPS;
                                break;
                            case FPS_30:
                                mediaEncodingProfile.Video.Bitrate = BIT_RATE_2160P_30FPS;
                                break;
                        }
                        break;
                }
            }

            // The frame rate is copied as numerator and denominator, so fractional rates keep
            // their exact ratio.
            mediaEncodingProfile.Video.FrameRate.Numerator = FrameRate.Numerator;
            mediaEncodingProfile.Video.FrameRate.Denominator = FrameRate.Denominator;
            mediaEncodingProfile.Audio = null;

            return mediaEncodingProfile;
        }
    }
}
