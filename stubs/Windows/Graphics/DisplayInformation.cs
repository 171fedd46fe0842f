// Stand-in for the phone's display (Windows.Graphics.Display): one raw pixel per view pixel.
namespace Windows.Graphics.Display
{
    public sealed class DisplayInformation
    {
        private DisplayInformation()
        {
        }

        public double RawPixelsPerViewPixel
        {
            get { return 1.0; }
        }

        public static DisplayInformation GetForCurrentView()
        {
            return new DisplayInformation();
        }
    }
}
