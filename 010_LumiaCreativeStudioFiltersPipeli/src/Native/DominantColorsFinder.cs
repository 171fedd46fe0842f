using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage.Streams;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    /// <summary>
    /// Finds the colours that cover most of a picture, by the hue of its pixels that are neither
    /// grey nor black.
    /// </summary>
    public static class DominantColorsFinder
    {
        /// <summary>
        /// Hues are counted in bins of 10 degrees.
        /// </summary>
        private const int HueBins = 36;

        /// <summary>
        /// A colour is the three bins around a peak; the next peak lies at least this many bins
        /// beyond it on either side, so two colours never share a bin.
        /// </summary>
        private const int PeakSpacing = 3;

        /// <summary>
        /// A colour covers at least this share of all the pixels.
        /// </summary>
        private const double MinShare = 0.01;

        /// <summary>
        /// Up to maxColors colours of an Argb8888 buffer (bytes alpha, red, green, blue a pixel):
        /// the fullest hue bin first, then the fullest of those at least 3 bins (30 degrees) from
        /// the ones taken, each with the three bins around it covering at least 1% of the pixels.
        /// A colour is the mean of its pixels, opaque. The same pixels always give the same colours
        /// in the same order; a picture with no such hue gives none.
        /// </summary>
        public static IEnumerable<HsvColor> Find(IBuffer argbPixels, int maxColors)
        {
            byte[] bytes = argbPixels.ToArray();
            var counts = new long[HueBins];
            var sums = new long[HueBins, 3];
            for (int i = 0; i + 3 < bytes.Length; i += 4)
            {
                uint argb = (uint)bytes[i + 1] << 16 | (uint)bytes[i + 2] << 8 | bytes[i + 3];
                var color = new HsvColor(argb);
                if (color.IsChromatic)
                {
                    int bin = (int)(color.Hue / 360 * HueBins) % HueBins;
                    counts[bin]++;
                    sums[bin, 0] += bytes[i + 1];
                    sums[bin, 1] += bytes[i + 2];
                    sums[bin, 2] += bytes[i + 3];
                }
            }

            long minCount = (long)(MinShare * (bytes.Length / 4));
            var taken = new bool[HueBins];
            var colors = new List<HsvColor>();
            while (colors.Count < maxColors)
            {
                int peak = -1;
                for (int bin = 0; bin < HueBins; bin++)
                {
                    if (!taken[bin] && counts[bin] > 0 && (peak < 0 || counts[bin] > counts[peak]))
                    {
                        peak = bin;
                    }
                }
                if (peak < 0)
                {
                    break;
                }

                for (int offset = 1 - PeakSpacing; offset < PeakSpacing; offset++)
                {
                    taken[(peak + offset + HueBins) % HueBins] = true;
                }

                long count = 0, red = 0, green = 0, blue = 0;
                for (int offset = -1; offset <= 1; offset++)
                {
                    int bin = (peak + offset + HueBins) % HueBins;
                    count += counts[bin];
                    red += sums[bin, 0];
                    green += sums[bin, 1];
                    blue += sums[bin, 2];
                }
                if (count >= minCount)
                {
                    colors.Add(new HsvColor(0xFF000000 | (uint)(red / count) << 16 | (uint)(green / count) << 8 | (uint)(blue / count)));
                }
            }
            return colors;
        }
    }
}
