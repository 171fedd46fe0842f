// Stand-in for the phone's display (Windows.Graphics.Display): one raw pixel per view pixel, held upright.
#pragma warning disable CS0067 // The phone is never turned here.
using System;
using Windows.Foundation;

namespace Windows.Graphics.Display
{
    [Flags]
    public enum DisplayOrientations
    {
        None = 0,
        Landscape = 1,
        Portrait = 2,
        LandscapeFlipped = 4,
        PortraitFlipped = 8,
    }

    public sealed class DisplayInformation
    {
        private static readonly DisplayInformation s_current = new DisplayInformation();

        private DisplayInformation()
        {
        }

        public event TypedEventHandler<DisplayInformation, object> OrientationChanged;

        public static DisplayOrientations AutoRotationPreferences { get; set; }

        public DisplayOrientations CurrentOrientation
        {
            get { return DisplayOrientations.Portrait; }
        }

        public double RawPixelsPerViewPixel
        {
            get { return 1.0; }
        }

        public static DisplayInformation GetForCurrentView()
        {
            return s_current;
        }
    }
}
