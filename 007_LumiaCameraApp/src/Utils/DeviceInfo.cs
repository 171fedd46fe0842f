using Windows.System;

namespace Lumia.CameraApp.Utils
{
    public class DeviceInfo
    {
        public static bool IsLowEndDevice
        {
            get
            {
                // The limit is in bytes, and dividing by 1048576 turns it into whole megabytes.
                var memory = (int)(MemoryManager.AppMemoryUsageLimit / 1048576);
                return memory < 380;
            }
        }
    }
}
