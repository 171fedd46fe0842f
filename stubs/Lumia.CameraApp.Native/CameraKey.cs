// Stand-in for the camera app's native camera key access (Lumia.CameraApp.Native): the times come from the hardware keys that the headless host presses.
using System;
using Windows.Phone.UI.Input;

namespace Lumia.CameraApp.Native
{
    public static class CameraKey
    {
        /// <summary>
        /// When the key last went down, and how long it was (or has been) held, in milliseconds;
        /// false before the first press.
        /// </summary>
        public static bool GetLastKeyPressTime(out int timestampMs, out int durationMs)
        {
            int? down = HardwareButtons.LastCameraKeyDown;
            int? up = HardwareButtons.LastCameraKeyUp;
            timestampMs = down ?? 0;
            durationMs = down == null ? 0 : (up >= down ? up.Value : Environment.TickCount) - down.Value;
            return down != null;
        }

        /// <summary>
        /// When the key last came up, in milliseconds; false before the first release.
        /// </summary>
        public static bool GetLastKeyUpTime(out int timestampMs)
        {
            timestampMs = HardwareButtons.LastCameraKeyUp ?? 0;
            return HardwareButtons.LastCameraKeyUp != null;
        }
    }
}
