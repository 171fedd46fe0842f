using Windows.Phone.Media.Capture;

namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Plain data holder filled from DeviceInformation during a scan.
    /// </summary>
    public class CameraSensor
    {
        public string Id { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsDefault { get; set; }

        public bool IsExternal { get; set; }

        public CameraSensorLocation Location { get; set; }
    }

}
