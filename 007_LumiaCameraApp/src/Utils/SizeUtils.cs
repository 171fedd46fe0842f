using System.Collections.Generic;
using Lumia.CaptureFramework.Cameras;
using Windows.Foundation;

namespace Lumia.CameraApp.Utils
{
    public static class SizeUtils
    {
        public static readonly double RATIO_16_BY_9 = 16 / 9.0;
        public static readonly double RATIO_4_BY_3 = 4 / 3.0;

        /// <summary>
        /// Picks the supported size whose ratio and pixel count are closest to the target; a zero
        /// dimension in the target returns the first entry.
        /// </summary>
        public static Size Filter(IReadOnlyList<Size> sizes, Size targetSize)
        {
            if (sizes == null || sizes.Count == 0)
            {
                return Size.Empty;
            }

            if (targetSize.Width == 0 || targetSize.Height == 0)
            {
                return sizes[0];
            }

            return Filter(sizes, (long)(targetSize.Width * targetSize.Height), targetSize.Width / targetSize.Height);
        }

        public static Size Filter(IReadOnlyList<Size> sizes, double ratio)
        {
            // long.MaxValue as the target makes the search pick the largest size among those that
            // match the ratio.
            return Filter(sizes, long.MaxValue, ratio);
        }

        public static Resolution Filter(IReadOnlyList<Size> sizes, Resolution resolution)
        {
            return new Resolution(Filter(sizes, new Size(resolution.Width, resolution.Height)));
        }

        public static Size Filter(IReadOnlyList<Size> sizes, long targetResolution, double ratio)
        {
            if (sizes == null || sizes.Count == 0)
            {
                return Size.Empty;
            }

            if (targetResolution <= 0)
            {
                return sizes[0];
            }

            if (ratio <= 0)
            {
                return sizes[0];
            }

            var matchedRatioOptions = new List<Size>();

            for (var i = 0; i < sizes.Count; i++)
            {
                var size = sizes[i];
                // A tolerance of 0.01 lets sizes such as 1280x720 and 1920x1088 both count as
                // 16:9.
                if (System.Math.Abs(size.Width / size.Height - ratio) <= 0.01)
                {
                    matchedRatioOptions.Add(size);
                }
            }

            // When no size matches the ratio, the closest pixel count is taken from the full list
            // instead.
            if (matchedRatioOptions.Count > 0)
            {
                sizes = matchedRatioOptions;
            }

            long minimumDiff = long.MaxValue;
            long diff = 0;
            int bestMatch = 0;

            for (var i = 0; i < sizes.Count; i++)
            {
                var size = sizes[i];
                diff = System.Math.Abs((long) (size.Width*size.Height) - targetResolution);
                // Strict less-than keeps the first of several equally close sizes, so the order of
                // the input decides ties.
                if (diff < minimumDiff)
                {
                    bestMatch = i;
                    minimumDiff = diff;
                    if (minimumDiff == 0)
                    {
                        break;
                    }
                }
            }

            return sizes[bestMatch];
        }

        /// <summary>
        /// Fits the largest box of the inner ratio inside the outer one: 16:9 inside a 400x400 box
        /// gives 400x225.
        /// </summary>
        public static Size GetInnerContainerSize(Size outerContainerSize, double innerRatio)
        {
            double outerRatio = outerContainerSize.Width / outerContainerSize.Height;
            Size size;

            if (System.Math.Abs(outerRatio - innerRatio) < 0.001)
            {
                size = new Size(outerContainerSize.Width, outerContainerSize.Height);
            }
            else if (outerRatio - innerRatio > 0.0)
            {
                size = new Size(innerRatio * outerContainerSize.Height, outerContainerSize.Height);
            }
            else
            {
                size = new Size(outerContainerSize.Width, outerContainerSize.Width / innerRatio);
            }

            return size;
        }
    }
}
