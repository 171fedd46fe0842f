using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.Devices;
using Windows.Media.MediaProperties;

using Windows.Media.Core;
using Windows.UI.Core;
using Windows.System.Display;
using System.Runtime.InteropServices.WindowsRuntime;

using Lumia.CaptureFramework.Native.Helpers;

using Lumia.TracingLib.Native;
using Lumia.TracingLib;
using Windows.Graphics.Display;


namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Wraps one MediaCapture and its VideoDeviceController. InitializeAsync must finish before any
    /// other member is used, because nearly every property reads through m_controller or
    /// m_mediaCapture.
    /// </summary>
    public class Camera : ICamera, IDisposable
    {
        private MediaCapture m_mediaCapture;
        private VideoDeviceController m_controller;

        private IReadOnlyList<IMediaEncodingProperties> m_availablePhotoProps;
        private IReadOnlyList<IMediaEncodingProperties> m_availablePreviewProps;

        private FocusSettings m_focusSettings;

        public event EventHandler<CameraFocusState> FocusChanged;

        public object NativeDevice { get; set; }
        public object PreviewSource { get; set; }

        public IReadOnlyList<Size> AvailablePreviewResolutions { get; protected set; }
        public IReadOnlyList<Size> AvailablePhotoCaptureResolutions { get; protected set; }
        public IReadOnlyList<IVideoSettings> AvailableVideoCaptureSettings { get; protected set; }

        public Size PreviewResolution { get; protected set; }
        public Size PhotoCaptureResolution { get; protected set; }
        public IVideoSettings VideoCaptureSettings { get; protected set; }

        public bool IsFlashSupported { get { return m_controller.FlashControl.Supported; } }
        public bool IsTorchSupported { get { return m_controller.TorchControl.Supported; } }
        public bool IsFocusSupported { get { return m_controller.FocusControl.Supported; } }
        public bool IsFocusAtPointSupported { get { return m_controller.RegionsOfInterestControl.AutoFocusSupported; } }
        public bool IsFrontCameraSupported { get; private set; }
        public CameraFocusState FocusState { get { return ConvertFocusState(m_controller.FocusControl.FocusState); } }

        public float Zoom
        {
            get
            {
                return m_mediaCapture.VideoDeviceController.ZoomControl.Value;
            }
            set
            {
                m_mediaCapture.VideoDeviceController.ZoomControl.Value = value;
            }
        }

        public float ZoomMin { get { return m_mediaCapture.VideoDeviceController.ZoomControl.Min; } }
        public float ZoomMax { get { return m_mediaCapture.VideoDeviceController.ZoomControl.Max; } }
        public float ZoomStep { get { return m_mediaCapture.VideoDeviceController.ZoomControl.Step; } }

        public CameraOrientation Orientation { get; set; }

        public CameraFlashType Flash
        {
            get
            {
                if (m_controller.FlashControl.Auto)
                {
                    return CameraFlashType.Auto;
                }
                else
                {
                    if (m_controller.FlashControl.Enabled)
                    {
                        return CameraFlashType.On;
                    }
                    else
                    {
                        return CameraFlashType.Off;
                    }
                }
            }
        }

        public UInt32 MinIso { get { return m_mediaCapture.VideoDeviceController.IsoSpeedControl.Min; } }
        public UInt32 MaxIso { get { return m_mediaCapture.VideoDeviceController.IsoSpeedControl.Max; } }

        public UInt32 MinExposure
        {
            get
            {
                if (m_mediaCapture.VideoDeviceController.ExposureControl.Supported)
                {
                    // Ticks are 100 ns each, so dividing by 10 gives microseconds, the same unit
                    // SetExposureTimeAsync takes. For example, 10000000 ticks (1 s) gives 1000000.
                    // The cast truncates.
                    return (UInt32)(m_mediaCapture.VideoDeviceController.ExposureControl.Min.Ticks / 10);
                }
                // When exposure control is unsupported, the range is reported as 1 to 1000 µs.
                return 1;
            }
        }

        public UInt32 MaxExposure
        {
            get
            {
                if (m_mediaCapture.VideoDeviceController.ExposureControl.Supported)
                {
                    return (UInt32)(m_mediaCapture.VideoDeviceController.ExposureControl.Max.Ticks / 10);
                }
                return 1000;
            }
        }

        public float MinExposureCompensation
        {
            get
            {
                if (m_mediaCapture.VideoDeviceController.ExposureCompensationControl.Supported)
                {
                    return m_mediaCapture.VideoDeviceController.ExposureCompensationControl.Min;
                }
                return -3;//currently return dummy value since it's not supported
            }
        }

        public float MaxExposureCompensation
        {
            get
            {
                if (m_mediaCapture.VideoDeviceController.ExposureCompensationControl.Supported)
                {
                    return m_mediaCapture.VideoDeviceController.ExposureCompensationControl.Max;
                }
                return 3;//currently return dummy value since it's not supported
            }
        }

        public CameraSensorLocation Location { get; set; }

        /// <summary>
        /// Sets up capture for the sensor at the given location, then caches the photo, preview and
        /// video formats it offers. The cached lists are read once here, so the Set...Async methods
        /// only match against formats that were reported at start.
        /// </summary>
        public async Task InitializeAsync(CameraSensorLocation location = CameraSensorLocation.Back)
        {
            TimestampCollector.Add("Camera.InitializeAsync +");
            m_mediaCapture = new MediaCapture();
            this.Location = location;

            MediaCaptureInitializationSettings l_initSettings = new MediaCaptureInitializationSettings();
            // If no device matches the location, the id stays null and is passed through as is.
            l_initSettings.VideoDeviceId = await GetDeviceIdAsync(location);

            Tracer.Enter("MediaCapture.InitializeAsync");
            await m_mediaCapture.InitializeAsync(l_initSettings);
            Tracer.Exit("MediaCapture.InitializeAsync");

            // These device properties are best effort. A failure is only logged, so start-up still
            // goes on for devices that reject them.
            try
            {
                CustomPropertyHelper.SetBoolProperty(m_mediaCapture, CustomPropertyHelper.NokiaCameraControlExtMediaTypeFilterControlID, false);
                CustomPropertyHelper.SetUint32Property(m_mediaCapture, CustomPropertyHelper.NokiaFaceTrackerPropertyID, (uint)7);
            }
            catch (Exception e)
            {
                Tracer.Print("Exception setting custom property:" + e.ToString());
            }

            // The controller is only read after MediaCapture.InitializeAsync, because it belongs
            // to the device that was just opened.
            m_controller = m_mediaCapture.VideoDeviceController;

            NativeDevice = m_mediaCapture;
            PreviewSource = m_mediaCapture;

            m_availablePhotoProps = m_controller.GetAvailableMediaStreamProperties(MediaStreamType.Photo);
            m_availablePreviewProps = m_controller.GetAvailableMediaStreamProperties(MediaStreamType.VideoPreview);

            AvailablePhotoCaptureResolutions = GetAvailablePhotoResolutions();
            AvailablePreviewResolutions = GetAvailablePreviewResolutions();
            AvailableVideoCaptureSettings = GetAvailableVideoSettings();
            // The current record format is wrapped as the starting VideoCaptureSettings. It is not
            // an entry of AvailableVideoCaptureSettings, so a SetVideoCaptureSettingAsync id will
            // not match it.
            VideoCaptureSettings = new VideoSettings(m_controller.GetMediaStreamProperties(MediaStreamType.VideoRecord) as VideoEncodingProperties);

            m_focusSettings = new FocusSettings();
            // FullRange is kept in m_focusSettings and goes out with every later SetFocusSettings
            // call.
            m_focusSettings.AutoFocusRange = AutoFocusRange.FullRange;

            // The handler is only attached when the device can report focus changes. Otherwise
            // FocusChanged is never raised.
            if (m_controller.FocusControl.FocusChangedSupported)
            {
                m_mediaCapture.FocusChanged += MediaCapture_FocusChanged;
            }

            TimestampCollector.Add("Camera.InitializeAsync -");
        }

        /// <summary>
        /// Returns the id of a capture device at the wanted location and records whether an enabled
        /// front panel camera exists. A device with no EnclosureLocation counts as Back.
        /// </summary>
        private async Task<string> GetDeviceIdAsync(CameraSensorLocation location)
        {
            string ret = null;
            DeviceInformationCollection devices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);

            for (int i = 0; i < devices.Count; i++)
            {
                DeviceInformation device = devices[i];

                // Each match overwrites ret. The last match seen before the early break is the one
                // returned.
                if (ConvertSensorLocation(device.EnclosureLocation) == location)
                {
                    ret = device.Id;
                }

                if (device.EnclosureLocation != null && device.EnclosureLocation.Panel == Panel.Front && device.IsEnabled)
                {
                    this.IsFrontCameraSupported = true;
                }

                // The loop stops early only when both facts are known. Without a front camera it
                // scans every device.
                if (ret != null && this.IsFrontCameraSupported) break;
            }
            return ret;
        }

        public async Task SetPhotoCaptureResolutionAsync(UInt32 width, UInt32 height)
        {
            TimestampCollector.Add("Camera.SetPhotoCaptureResolutionAsync +");
            // Only an exact width and height match is applied. With no match, nothing changes and
            // no error is raised.
            for (int i = 0; i < m_availablePhotoProps.Count; i++)
            {
                VideoEncodingProperties props = m_availablePhotoProps[i] as VideoEncodingProperties;
                if (props != null && props.Width == width && props.Height == height)
                {
                    // The property is set before the await, so it already shows the new size while
                    // the device is still switching.
                    PhotoCaptureResolution = new Size(width, height);
                    await m_controller.SetMediaStreamPropertiesAsync(MediaStreamType.Photo, props);                    
                    break;
                }
            }
            TimestampCollector.Add("Camera.SetPhotoCaptureResolutionAsync -");
        }

        public async Task SetVideoCaptureSettingAsync(int id)
        {
            TimestampCollector.Add("Camera.SetVideoCaptureSettingAsync +");
            if (AvailableVideoCaptureSettings != null)
            {
                foreach (IVideoSettings setting in AvailableVideoCaptureSettings)
                {
                    // The id is the hash code of one of the objects in
                    // AvailableVideoCaptureSettings, so callers must take it from that list.
                    if (id == setting.GetHashCode())
                    {
                        VideoCaptureSettings = setting;
                        await m_controller.SetMediaStreamPropertiesAsync(MediaStreamType.VideoRecord, setting.NativeProperties as VideoEncodingProperties);
                        break;
                    }
                }
            }
            TimestampCollector.Add("Camera.SetVideoCaptureSettingAsync -");
        }

        /// <summary>
        /// Same exact-match rule as photo resolution. An unmatched size is silently ignored.
        /// </summary>
        public async Task SetPreviewResolutionAsync(UInt32 width, UInt32 height)
        {
            for (int i = 0; i < m_availablePreviewProps.Count; i++)
            {
                VideoEncodingProperties props = m_availablePreviewProps[i] as VideoEncodingProperties;

                if (props.Width == width && props.Height == height)
                {
                    PreviewResolution = new Size(width, height);
                    await m_controller.SetMediaStreamPropertiesAsync(MediaStreamType.VideoPreview, props);
                    break;
                }
            }
        }

        public async Task StartPreviewAsync()
        {
            TimestampCollector.Add("Camera.StartPreviewAsync +");
            Tracer.Enter("MediaCapture.StartPreviewAsync");
            await m_mediaCapture.StartPreviewAsync();
            Tracer.Exit("MediaCapture.StartPreviewAsync");
            TimestampCollector.Add("Camera.StartPreviewAsync -");
        }

        public async Task StopPreviewAsync()
        {

            Tracer.Enter("MediaCapture.StopPreviewAsync");
            await m_mediaCapture.StopPreviewAsync();
            Tracer.Exit("MediaCapture.StopPreviewAsync");
        }

        /// <summary>
        /// A point sets one focus and exposure region there. Null clears all regions so the device
        /// picks its own.
        /// </summary>
        public async Task SetFocusPointAsync(Point? point)
        {
            if (point!=null)
            { 
                Tracer.Enter("RegionsOfInterestControl.SetRegionsAsync");
                await m_mediaCapture.VideoDeviceController.RegionsOfInterestControl.SetRegionsAsync(new List<RegionOfInterest>() 
                {
                    new RegionOfInterest
                    {
                        // Bounds are normalized to 0..1 of the frame. The region is a 0.01 square
                        // whose top-left corner is at the point, pulled back inside the frame near
                        // the right or bottom edge.
                        Type = RegionOfInterestType.Unknown,
                        BoundsNormalized = true,
                        Bounds = GetRectOfInterest(point.Value.X, point.Value.Y, 0.01, 0.01),
                        AutoFocusEnabled = true,
                        AutoExposureEnabled = true,
                        Weight = 1
                    }
                });
                Tracer.Exit("RegionsOfInterestControl.SetRegionsAsync");
            }
            else
            {
                Tracer.Enter("RegionsOfInterestControl.ClearRegionsAsync");
                await m_mediaCapture.VideoDeviceController.RegionsOfInterestControl.ClearRegionsAsync();
                Tracer.Exit("RegionsOfInterestControl.ClearRegionsAsync");
            }
        }

        /// <summary>
        /// Same as SetFocusPointAsync(null), but without the trace calls.
        /// </summary>
        public async Task ClearROITaskAsync()
        {
            await m_mediaCapture.VideoDeviceController.RegionsOfInterestControl.ClearRegionsAsync();
        }

        public IAsyncAction FocusAsync()
        {
            return m_mediaCapture.VideoDeviceController.FocusControl.FocusAsync();
        }

        public IAsyncAction LockFocusAsync()
        {
            return m_mediaCapture.VideoDeviceController.FocusControl.LockAsync();
        }

        public IAsyncAction UnlockFocusAsync()
        {
            return m_mediaCapture.VideoDeviceController.FocusControl.UnlockAsync();
        }

        public IAsyncAction SetSceneModeAsync(CameraSceneMode preset)
        {
            return m_controller.SceneModeControl.SetValueAsync(ConvertSceneMode(preset));
        }

        public IAsyncAction SetWhiteBalanceAsync(CameraWhiteBalance preset)
        {
            return m_controller.WhiteBalanceControl.SetPresetAsync(ConvertWhiteBalance(preset));
        }

        public IAsyncAction SetAutoIsoAsync()
        {
            return m_controller.IsoSpeedControl.SetAutoAsync();
        }

        public IAsyncAction SetIsoAsync(UInt32 value)
        {
            return m_controller.IsoSpeedControl.SetValueAsync(value);
        }

        public IAsyncAction SetAutoExposureTimeAsync()
        {
            return m_controller.ExposureControl.SetAutoAsync(true);
        }

        /// <summary>
        /// The value is in microseconds. A TimeSpan tick is 100 ns, so 500000 µs becomes 5000000
        /// ticks, which is 0.5 s. The multiply runs in UInt32 before the cast to long, so it wraps
        /// for inputs above 429496729.
        /// </summary>
        public IAsyncAction SetExposureTimeAsync(UInt32 microseconds)
        {
            return m_controller.ExposureControl.SetValueAsync(TimeSpan.FromTicks((long)(microseconds * 10)));
        }

        public IAsyncAction SetExposureCompensationAsync(float value)
        {
            return m_controller.ExposureCompensationControl.SetValueAsync(value);
        }

        /// <summary>
        /// Continuous focus with no distance. SetFocusSettings configures the control first, so
        /// FocusAsync already runs in the new mode.
        /// </summary>
        public IAsyncAction SetAutoFocusDistanceAsync()
        {
            SetFocusSettings(CameraFocusMode.CAF, null);
            return m_mediaCapture.VideoDeviceController.FocusControl.FocusAsync();
        }

        public IAsyncAction SetFocusDistanceAsync(UInt32 value)
        {
            SetFocusSettings(CameraFocusMode.Manual, value);
            return m_mediaCapture.VideoDeviceController.FocusControl.FocusAsync();
        }

        /// <summary>
        /// UInt32.MaxValue is the marker SetFocusSettings turns into ManualFocusDistance.Infinity.
        /// </summary>
        public IAsyncAction SetInfiniteFocusDistanceAsync()
        {
            SetFocusSettings(CameraFocusMode.Manual, UInt32.MaxValue);
            return m_mediaCapture.VideoDeviceController.FocusControl.FocusAsync();
        }

        /// <summary>
        /// Updates the shared m_focusSettings and pushes all of it to the device. The range and any
        /// earlier fields stay as they were.
        /// </summary>
        public void SetFocusSettings(CameraFocusMode mode, UInt32? value)
        {
            m_focusSettings.Mode = ConvertFocusMode(mode);

            // The lifted comparison is false for null. So a null value takes the else branch,
            // which clears both Distance and Value.
            if (value >= UInt32.MaxValue)
            {
                m_focusSettings.Distance = ManualFocusDistance.Infinity;
                m_focusSettings.Value = null;
            }
            else
            {
                m_focusSettings.Distance = null;
                m_focusSettings.Value = value;
            }

            m_controller.FocusControl.Configure(m_focusSettings);
        }

        #region FLASH AND TORCH METHODS
        /// <summary>
        /// Enabled is set before Auto so the flash is on when auto mode takes over. The Flash
        /// getter reports Auto ahead of Enabled.
        /// </summary>
        public void SetAutoFlash()
        {
            m_mediaCapture.VideoDeviceController.FlashControl.Enabled = true;
            m_mediaCapture.VideoDeviceController.FlashControl.Auto = true;
        }

        /// <summary>
        /// Auto is cleared first. Otherwise auto mode would still decide and the Flash getter would
        /// keep reporting Auto.
        /// </summary>
        public void SetFlash(bool on)
        {
            m_mediaCapture.VideoDeviceController.FlashControl.Auto = false;
            m_mediaCapture.VideoDeviceController.FlashControl.Enabled = on;
        }

        public void SetAssistLight(bool on)
        {
            m_mediaCapture.VideoDeviceController.FlashControl.AssistantLightEnabled = on;
        }

        public void SetTorch(bool on)
        {
            m_mediaCapture.VideoDeviceController.TorchControl.Enabled = on;
        }
        #endregion

        #region Capacity methods
        public object GetProcessorCapacity()
        {
            return m_mediaCapture.VideoDeviceController.GetDeviceProperty(CustomPropertyHelper.GetStringProperty(CustomPropertyHelper.NokiaThermalCheckPropertyID));
        }

        public void SetCustomMaxExposureTime(UInt32 max)
        {
            CustomPropertyHelper.SetUint32Property(m_mediaCapture, CustomPropertyHelper.NokiaCameraControlExtMaxExposureTimeStillID, max);
        }
        #endregion

        /// <summary>
        /// Detaches the handler before disposing and then drops the reference. A second call, or
        /// any use after this, hits a null m_mediaCapture.
        /// </summary>
        public void Dispose()
        {
            m_mediaCapture.FocusChanged -= MediaCapture_FocusChanged;
            m_mediaCapture.Dispose();
            m_mediaCapture = null;
        }

        private List<Size> GetAvailablePhotoResolutions()
        {
            List<Size> ret = new List<Size>();
            for (int i = 0; i < m_availablePhotoProps.Count; i++)
            {
                VideoEncodingProperties props = m_availablePhotoProps[i] as VideoEncodingProperties;
                if (props != null)
                {
                    ret.Add(new Size(props.Width, props.Height));
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds one IVideoSettings per record format the device reports. The list order follows
        /// the device.
        /// </summary>
        private List<IVideoSettings> GetAvailableVideoSettings()
        {
            IReadOnlyList<IMediaEncodingProperties> props = m_controller.GetAvailableMediaStreamProperties(MediaStreamType.VideoRecord);
            List<IVideoSettings> ret = new List<IVideoSettings>();
            foreach (VideoEncodingProperties prop in props)
            {
                if (prop != null)
                {
                    ret.Add(new VideoSettings(prop));
                }
            }
            return ret;
        }

        private List<Size> GetAvailablePreviewResolutions()
        {
            List<Size> ret = new List<Size>();
            for (int i = 0; i < m_availablePreviewProps.Count; i++)
            {
                VideoEncodingProperties props = m_availablePreviewProps[i] as VideoEncodingProperties;
                if (props != null)
                {
                    ret.Add(new Size(props.Width, props.Height));
                }
            }
            return ret;
        }

        /// <summary>
        /// Only Auto, Sport and Night have a mapping. Any other mode and null both give null.
        /// </summary>
        private CameraSceneMode? ConvertSceneMode(CaptureSceneMode? mode)
        {
            if (mode.HasValue)
            {
                switch (mode.Value)
                {
                    case CaptureSceneMode.Auto:
                        return CameraSceneMode.Auto;
                    case CaptureSceneMode.Sport:
                        return CameraSceneMode.Sport;
                    case CaptureSceneMode.Night:
                        return CameraSceneMode.Night;
                    default:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Auto and any mode not listed map to Auto.
        /// </summary>
        private CaptureSceneMode ConvertSceneMode(CameraSceneMode mode)
        {
            switch (mode)
            {
                case CameraSceneMode.Sport:
                    return CaptureSceneMode.Sport;
                case CameraSceneMode.Night:
                    return CaptureSceneMode.Night;
                default:
                    return CaptureSceneMode.Auto;
            }
        }

        /// <summary>
        /// Auto and any preset not listed map to Auto.
        /// </summary>
        private ColorTemperaturePreset ConvertWhiteBalance(CameraWhiteBalance preset)
        {
            switch (preset)
            {
                case CameraWhiteBalance.Cloudy:
                    return ColorTemperaturePreset.Cloudy;
                case CameraWhiteBalance.Daylight:
                    return ColorTemperaturePreset.Daylight;
                case CameraWhiteBalance.Fluorescent:
                    return ColorTemperaturePreset.Fluorescent;
                case CameraWhiteBalance.Tungsten:
                    return ColorTemperaturePreset.Tungsten;
                default:
                    return ColorTemperaturePreset.Auto;
            }
        }

        /// <summary>
        /// Each device state has its own camera state; any other value maps to Uninitialized.
        /// </summary>
        private CameraFocusState ConvertFocusState(MediaCaptureFocusState state)
        {
            switch (state)
            {
                case MediaCaptureFocusState.Lost:
                    return CameraFocusState.Lost;
                case MediaCaptureFocusState.Searching:
                    return CameraFocusState.Searching;
                case MediaCaptureFocusState.Focused:
                    return CameraFocusState.Focused;
                case MediaCaptureFocusState.Failed:
                    return CameraFocusState.Failed;
                default:
                    return CameraFocusState.Uninitialized;
            }
        }

        /// <summary>
        /// Only a Front panel counts as front. Back, unknown and missing locations all map to Back.
        /// </summary>
        private CameraSensorLocation ConvertSensorLocation(EnclosureLocation location)
        {
            if (location != null && location.Panel == Panel.Front)
            {
                return CameraSensorLocation.Front;
            }
            return CameraSensorLocation.Back;
        }

        /// <summary>
        /// Sweep maps to single-shot focus. Any mode not listed throws InvalidCastException rather
        /// than choosing a default.
        /// </summary>
        private FocusMode ConvertFocusMode(CameraFocusMode mode)
        {
            switch (mode)
            {
                case CameraFocusMode.Auto:
                    return FocusMode.Auto;
                case CameraFocusMode.CAF:
                    return FocusMode.Continuous;
                case CameraFocusMode.Sweep:
                    return FocusMode.Single;
                case CameraFocusMode.Manual:
                    return FocusMode.Manual;
                default:
                    throw new InvalidCastException("Focus mode not supported");
            }
        }

        /// <summary>
        /// Raised only when someone is subscribed. It reports the controller's FocusState as read
        /// at that moment, not a value from args.
        /// </summary>
        private void MediaCapture_FocusChanged(MediaCapture sender, MediaCaptureFocusChangedEventArgs args)
        {
            if (FocusChanged != null)
            {
                FocusChanged(this, this.FocusState);
            }
        }

        private Rect GetRectOfInterest(double x, double y, double width, double height)
        {
            Rect rect = new Rect
            {
                X = x,
                Y = y,
                Width = width,
                Height = height
            };

            // Clamps so the region stays inside the normalized frame. For example, x = 0.995 with
            // width 0.01 becomes X = 0.99.
            if (rect.X + width > 1) rect.X = 1 - width;
            if (rect.Y + height > 1) rect.Y = 1 - height;

            return rect;
        }

        /// <summary>
        /// Calls to this method are dropped from builds without DEBUG defined, so argument building
        /// costs nothing there.
        /// </summary>
        [Conditional("DEBUG")]
        static private void TraceResolutions(string header, List<Windows.Foundation.Size> resolutions)
        {
            string str = header +":\n";
            for(int i=0; i<resolutions.Count; i++)
            {
                str += "(" + resolutions[i].Width + "," + resolutions[i].Height + "),\n";
            }

        }

        [Conditional("DEBUG")]
        static private void TraceVideoSettings(List<IVideoSettings> settings)
        {
            string str = "Available video settings:\n";
            for(int i=0;i<settings.Count; i++)
            {
                str += "("+settings[i].Resolution.Width + "," + settings[i].Resolution.Height + ")/" + settings[i].FrameRate.FPS + "fps,\n";

            }
        }

    }
}
