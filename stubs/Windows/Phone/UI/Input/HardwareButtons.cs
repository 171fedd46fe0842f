// Stand-in for the phone's hardware keys (Windows.Phone.UI.Input): the headless host's key command presses them.
using System;

namespace Windows.Phone.UI.Input
{
    public sealed class BackPressedEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class CameraEventArgs
    {
    }

    public static class HardwareButtons
    {
        public static event EventHandler<BackPressedEventArgs> BackPressed;

        public static event EventHandler<CameraEventArgs> CameraHalfPressed;

        public static event EventHandler<CameraEventArgs> CameraPressed;

        public static event EventHandler<CameraEventArgs> CameraReleased;

        /// <summary>
        /// When the camera key last went down (half or fully) and up, in milliseconds of
        /// Environment.TickCount, or null before it did.
        /// </summary>
        internal static int? LastCameraKeyDown { get; private set; }

        internal static int? LastCameraKeyUp { get; private set; }

        /// <summary>
        /// A new run of the app starts with no handlers from an earlier one.
        /// </summary>
        internal static void Reset()
        {
            BackPressed = null;
            CameraHalfPressed = null;
            CameraPressed = null;
            CameraReleased = null;
        }

        internal static void RaiseBackPressed(BackPressedEventArgs e)
        {
            BackPressed?.Invoke(null, e);
        }

        internal static void RaiseCamera(string key)
        {
            if (key == "CameraReleased")
            {
                LastCameraKeyUp = Environment.TickCount;
            }
            else if (key == "CameraHalfPressed" || LastCameraKeyUp >= LastCameraKeyDown || LastCameraKeyDown == null)
            {
                LastCameraKeyDown = Environment.TickCount;
            }
            var handler = key == "CameraHalfPressed" ? CameraHalfPressed : key == "CameraPressed" ? CameraPressed : CameraReleased;
            handler?.Invoke(null, new CameraEventArgs());
        }
    }
}
