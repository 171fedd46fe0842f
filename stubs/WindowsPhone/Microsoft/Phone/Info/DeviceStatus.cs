// Stand-in for the phone's device status (Microsoft.Phone.Info.DeviceStatus): the memory an app may use, taken as that of a phone with 1 GB.
namespace Microsoft.Phone.Info
{
    public static class DeviceStatus
    {
        public static long ApplicationMemoryUsageLimit
        {
            get { return 380L * 1024 * 1024; }
        }
    }
}
