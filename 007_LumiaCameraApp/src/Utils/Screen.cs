using Windows.ApplicationModel.Core;
using Windows.Graphics.Display;

namespace Lumia.CameraApp.Utils
{
    using Windows.Foundation;

    public static class Screen
    {
        private static Size m_viewSize;
        private static Size m_physicalSize;
        private static long m_physicalResolution;

        /// <summary>
        /// Width of window in pixels. Always the longer side of the window.
        /// </summary>
        public static double ViewWidth
        {
            get { return m_viewSize.Width; }
        }

        /// <summary>
        /// Height of window in pixels. Always the shorter side of the window.
        /// </summary>
        public static double ViewHeight
        {
            get { return m_viewSize.Height; }
        }

        /// <summary>
        /// Size of window in pixels. Width is always the longer side.
        /// </summary>
        public static Size ViewSize
        {
            get { return m_viewSize; }
        }

        /// <summary>
        /// Size of screen in physical pixels. Width is always the longer side.
        /// </summary>
        public static Size PhysicalSize
        {
            get { return m_physicalSize; }
        }

        /// <summary>
        /// Width*height of screen in physical pixels.
        /// </summary>
        public static long PhysicalResolution
        {
            get { return m_physicalResolution; }
        }

        /// <summary>
        /// Window bounds are read once, in the static constructor, so later resizes are not
        /// reflected.
        /// </summary>
        static Screen()
        {
            double x, y, t;

            x = CoreApplication.MainView.CoreWindow.Bounds.Width;
            y = CoreApplication.MainView.CoreWindow.Bounds.Height;

            if (x < y)
            {
                // Swap width and height so that width is always the longer side
                t = x;
                x = y;
                y = t;
            }

            m_viewSize = new Size(x, y);

            // This scales view pixels to raw pixels: a 640x384 view at a scale of 2.25 gives
            // 1440x864.
            double scale = DisplayInformation.GetForCurrentView().RawPixelsPerViewPixel;
            m_physicalSize = new Size(x*scale, y*scale);
            m_physicalResolution = (long)(m_physicalSize.Width*m_physicalSize.Height);
        }
    }
}
