using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Devices.Enumeration;
using Windows.Phone.Media.Capture;

namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Lists camera sensors once per ScanAsync call. FrontFacingSensor, BackFacingSensor and
    /// DefaultSensor read the result of the most recent scan.
    /// </summary>
    public class CameraSensorFinder : ICameraSensorFinder
    {
        // List of available camera sensors
        private List<CameraSensor> m_cameraSensors;

        // Convenience members
        private CameraSensor m_frontFacingSensor;
        private CameraSensor m_backFacingSensor;
        private CameraSensor m_defaultSensor;

        public CameraSensor FrontFacingSensor { get { return m_frontFacingSensor; } }
        public CameraSensor BackFacingSensor { get { return m_backFacingSensor; } }
        public CameraSensor DefaultSensor
        {
            get
            {
                // DefaultSensor is chosen lazily and cached. Reading it before any ScanAsync call
                // would enumerate a null list.
                if (m_defaultSensor == null)
                {
                    m_defaultSensor = GetDefaultSensor();
                }

                return m_defaultSensor;
            }
        }


        /// <summary>
        /// Class constructor
        /// </summary>
        public CameraSensorFinder()
        {
            // Nothing to do here...
        }


        /// <summary>
        /// Scans for available camera sensors.
        /// </summary>
        public async Task ScanAsync()
        {
            // Reset list of sensors
            m_cameraSensors = new List<CameraSensor>();

            // Get available sensors
            await GetAvailableCameraSensors();

            // Reset
            m_frontFacingSensor = null;
            // Cached picks from an earlier scan are cleared so they never point at sensors that no
            // longer exist. Clearing m_defaultSensor makes the next read pick again.
            m_backFacingSensor = null;
            m_defaultSensor = null;

            // Store references to front & back facing cameras
            foreach (CameraSensor sensor in m_cameraSensors)
            {
                // When two sensors share a location, the last one in enumeration order wins.
                if (sensor.Location == CameraSensorLocation.Front)
                {
                    m_frontFacingSensor = sensor;
                }
                else if (sensor.Location == CameraSensorLocation.Back)
                {
                    m_backFacingSensor = sensor;
                }
            }
        }


        /// <summary>
        /// Method for getting available camera sensors.
        /// </summary>
        /// <returns>A task</returns>
        private async Task GetAvailableCameraSensors()
        {
            // Obtain video capture devices (camera sensors)
            DeviceInformationCollection devices = await DeviceInformation.FindAllAsync(DeviceClass.VideoCapture);

            foreach (DeviceInformation device in devices)
            {
                CameraSensor sensor = new CameraSensor();

                // Store some info about this sensor
                sensor.Id = device.Id;
                sensor.IsEnabled = device.IsEnabled;
                sensor.IsDefault = device.IsDefault;
                // A sensor with no enclosure location is counted as external.
                // ConvertSensorLocation still reports it as Back.
                sensor.IsExternal = (device.EnclosureLocation == null);
                sensor.Location = ConvertSensorLocation(device.EnclosureLocation);

                // Add the sensor to the list of sensors
                m_cameraSensors.Add(sensor);
            }
        }

        /// <summary>
        /// Picks the first enabled sensor flagged as default. Without one, it takes the last
        /// enabled back sensor, then the first enabled front sensor. If every sensor is disabled,
        /// it falls back to the first sensor listed. With no sensors at all, it returns null.
        /// </summary>
        private CameraSensor GetDefaultSensor()
        {
            CameraSensor defaultSensor = null;

            // Try to find default sensor, or back facing sensor
            foreach (CameraSensor sensor in m_cameraSensors)
            {
                if (sensor.IsEnabled)
                {
                    if (sensor.IsDefault)
                    {
                        defaultSensor = sensor;
                        break;
                    }
                    else if (sensor.Location == CameraSensorLocation.Back)
                    {
                        // This can overwrite an earlier front pick, so back takes priority over
                        // front.
                        defaultSensor = sensor;
                    }
                    else if (sensor.Location == CameraSensorLocation.Front && defaultSensor == null)
                    {
                        defaultSensor = sensor;
                    }
                }
            }

            // If we could not find a default
            // just return the first found camera
            if ((defaultSensor == null) && (m_cameraSensors.Count > 0))
            {
                defaultSensor = m_cameraSensors[0];
            }

            return defaultSensor;
        }


        /// <summary>
        /// Anything that is not explicitly the front panel maps to Back, including a null location
        /// and panels other than front and back.
        /// </summary>
        private CameraSensorLocation ConvertSensorLocation(EnclosureLocation location)
        {
            if (location != null)
            {
                switch (location.Panel)
                {
                    case Panel.Front:
                        return CameraSensorLocation.Front;

                    case Panel.Back:
                        return CameraSensorLocation.Back;

                    default:
                        return CameraSensorLocation.Back;
                }
            }

            return CameraSensorLocation.Back;
        }
    }

}
