using System;
using Lumia.CaptureFramework.Cameras;
using Windows.Foundation;

namespace Lumia.CameraApp.Utils
{
    public static class Calculator
    {
        /// <summary>
        /// Rounds width*height to whole megapixels, with a fraction of exactly .5 rounding down:
        /// 3264x2448 is 7.99 MP and gives 8, while 1000x1500 is 1.5 MP and gives 1.
        /// </summary>
        public static int GetMegaPixel(Size size)
        {
            double matchCount = (size.Width*size.Height)/1000000.0;
            int mPix = (int) matchCount;

            if (matchCount - mPix > 0.5)
            {
                mPix = mPix + 1;
            }

            return mPix;
        }

        public static string GetMegaPixelAsString(Resolution resolution)
        {
            return GetMegaPixelAsString(new Size(resolution.Width, resolution.Height));
        }

        public static string GetMegaPixelAsString(Size size)
        {
            string mPix;

            double matchCount = (size.Width*size.Height)/1000000.0;
            int rounded = (int) matchCount;
            if (matchCount - rounded > 0.5)
            {
                rounded = rounded + 1;
            }

            // Sizes under half a megapixel would read as "0", so they show one significant digit
            // instead, e.g. 640x480 gives "0.3".
            if (rounded == 0)
            {
                mPix = string.Format("{0:g1}", Math.Round(matchCount, 1));
            }
            else
            {
                mPix = rounded.ToString();
            }

            return mPix;
        }

        /// <summary>
        /// Anything within 0.01 of 4:3 counts as 4:3, and every other ratio, including 1:1 or 3:2,
        /// is reported as 16:9.
        /// </summary>
        public static CameraAspectRatio GetAspectRatio(Size resolution)
        {
            double ratio = resolution.Width/resolution.Height;

            if (Math.Abs(ratio - 4/3.0) < 0.01)
            {
                return CameraAspectRatio.R4By3;
            }

            return CameraAspectRatio.R16By9;
        }
    }
}
