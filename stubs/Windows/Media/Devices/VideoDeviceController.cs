// Stand-in for the Windows Runtime camera controller (Windows.Media.Devices): keeps each setting and its device properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;

namespace Windows.Media.Devices
{
    public enum CaptureUse
    {
        None,
        Photo,
        Video,
    }

    public sealed class VideoDeviceController
    {
        private readonly Dictionary<string, object> m_deviceProperties = new Dictionary<string, object>();
        private readonly Dictionary<MediaStreamType, IMediaEncodingProperties> m_current = new Dictionary<MediaStreamType, IMediaEncodingProperties>();

        internal VideoDeviceController(CameraDevice device, FrameSource source)
        {
            Device = device;
            Source = source;
            bool all = device.HasAllControls;
            FlashControl = new FlashControl(all);
            TorchControl = new TorchControl(all);
            FocusControl = new FocusControl(all);
            RegionsOfInterestControl = new RegionsOfInterestControl(all);
            ZoomControl = new ZoomControl(all ? 4 : 1);
            ExposureControl = new ExposureControl(all);
            ExposureCompensationControl = new ExposureCompensationControl(all);
            foreach (MediaStreamType type in new[] { MediaStreamType.Photo, MediaStreamType.VideoPreview, MediaStreamType.VideoRecord })
            {
                m_current[type] = device.Formats(type)[0];
            }
        }

        internal CameraDevice Device { get; }

        internal FrameSource Source { get; }

        /// <summary>
        /// Only stored here, whereas Windows Runtime passes it to the driver to tune capture for
        /// that use.
        /// </summary>
        public CaptureUse PrimaryUse { get; set; }

        public FlashControl FlashControl { get; }

        public TorchControl TorchControl { get; }

        public FocusControl FocusControl { get; }

        public RegionsOfInterestControl RegionsOfInterestControl { get; }

        public ZoomControl ZoomControl { get; }

        public IsoSpeedControl IsoSpeedControl { get; } = new IsoSpeedControl();

        public ExposureControl ExposureControl { get; }

        public ExposureCompensationControl ExposureCompensationControl { get; }

        public SceneModeControl SceneModeControl { get; } = new SceneModeControl();

        public WhiteBalanceControl WhiteBalanceControl { get; } = new WhiteBalanceControl();

        public PhotoConfirmationControl PhotoConfirmationControl { get; } = new PhotoConfirmationControl();

        public LowLagPhotoSequenceControl LowLagPhotoSequence { get; } = new LowLagPhotoSequenceControl();

        public Core.VariablePhotoSequenceController VariablePhotoSequenceController { get; } = new Core.VariablePhotoSequenceController();

        public IReadOnlyList<IMediaEncodingProperties> GetAvailableMediaStreamProperties(MediaStreamType mediaStreamType)
        {
            return Device.Formats(mediaStreamType);
        }

        public IMediaEncodingProperties GetMediaStreamProperties(MediaStreamType mediaStreamType)
        {
            lock (m_current)
            {
                return m_current[mediaStreamType];
            }
        }

        /// <summary>
        /// Takes one of the formats the camera offers for that stream; any other fails.
        /// </summary>
        public IAsyncAction SetMediaStreamPropertiesAsync(MediaStreamType mediaStreamType, IMediaEncodingProperties mediaEncodingProperties)
        {
            return Operation.Run(() =>
            {
                if (!Device.Formats(mediaStreamType).Contains(mediaEncodingProperties))
                {
                    throw new ArgumentException("The camera does not offer that format.");
                }
                lock (m_current)
                {
                    m_current[mediaStreamType] = mediaEncodingProperties;
                }
            });
        }

        /// <summary>
        /// What was set under the id, or null.
        /// </summary>
        public object GetDeviceProperty(string propertyId)
        {
            lock (m_deviceProperties)
            {
                object value;
                m_deviceProperties.TryGetValue(propertyId, out value);
                return value;
            }
        }

        public void SetDeviceProperty(string propertyId, object propertyValue)
        {
            lock (m_deviceProperties)
            {
                // Any id and value is kept as given here, whereas Windows Runtime hands it to the
                // camera driver, which can reject it.
                m_deviceProperties[propertyId] = propertyValue;
            }
        }

        internal List<T> DevicePropertiesOf<T>()
        {
            lock (m_deviceProperties)
            {
                return m_deviceProperties.Values.OfType<T>().ToList();
            }
        }

        internal VideoEncodingProperties Current(MediaStreamType mediaStreamType)
        {
            return (VideoEncodingProperties)GetMediaStreamProperties(mediaStreamType);
        }
    }

    /// <summary>
    /// Completed or failed operations for the stand-in's settings, which take effect at once.
    /// </summary>
    internal static class Operation
    {
        public static IAsyncAction Run(Action action)
        {
            try
            {
                action();
                return Task.CompletedTask.AsAsyncAction();
            }
            catch (Exception e)
            {
                return Task.FromException(e).AsAsyncAction();
            }
        }

        public static IAsyncOperation<T> Run<T>(Func<T> func)
        {
            try
            {
                return Task.FromResult(func()).AsAsyncOperation();
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e).AsAsyncOperation();
            }
        }

        public static void Require(bool supported, string what)
        {
            if (!supported)
            {
                throw new InvalidOperationException("This camera has no " + what + ".");
            }
        }
    }
}
