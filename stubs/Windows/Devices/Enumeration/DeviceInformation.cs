// Stand-in for the Windows Runtime device enumeration (Windows.Devices.Enumeration): the phone's back and front cameras.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Media.Capture;

namespace Windows.Devices.Enumeration
{
    public enum DeviceClass
    {
        VideoCapture = 4,
    }

    public enum Panel
    {
        Unknown,
        Front,
        Back,
    }

    public sealed class EnclosureLocation
    {
        internal EnclosureLocation(Panel panel)
        {
            Panel = panel;
        }

        public Panel Panel { get; }
    }

    public sealed class DeviceInformation
    {
        private DeviceInformation()
        {
        }

        public string Id { get; private set; }

        public bool IsEnabled { get; private set; }

        public bool IsDefault { get; private set; }

        public EnclosureLocation EnclosureLocation { get; private set; }

        /// <summary>
        /// The video capture devices are the back camera (the default) and the front camera, both enabled.
        /// </summary>
        public static IAsyncOperation<DeviceInformationCollection> FindAllAsync(DeviceClass deviceClass)
        {
            // The device class is ignored here, so every class gives the two cameras, unlike
            // Windows, which lists the devices of that class.
            var devices = CameraDevice.All.Select(camera => new DeviceInformation
            {
                Id = camera.Id,
                IsEnabled = true,
                IsDefault = camera.IsBack,
                EnclosureLocation = new EnclosureLocation(camera.IsBack ? Panel.Back : Panel.Front),
            });
            return Task.FromResult(new DeviceInformationCollection(devices.ToList())).AsAsyncOperation();
        }
    }

    public sealed class DeviceInformationCollection : IReadOnlyList<DeviceInformation>
    {
        private readonly List<DeviceInformation> m_devices;

        internal DeviceInformationCollection(List<DeviceInformation> devices)
        {
            m_devices = devices;
        }

        public int Count
        {
            get { return m_devices.Count; }
        }

        public DeviceInformation this[int index]
        {
            get { return m_devices[index]; }
        }

        public IEnumerator<DeviceInformation> GetEnumerator()
        {
            return m_devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
