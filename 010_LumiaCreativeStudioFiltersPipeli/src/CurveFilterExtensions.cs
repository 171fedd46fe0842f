using Lumia.Imaging.Adjustments;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    internal static class CurveFilterExtensions
    {
        /// <summary>
        /// Applies the same curve to all three channels, adjusting luminance without shifting hue.
        /// </summary>
        public static void SetCurve(this CurvesFilter filter, Curve curve)
        {
            filter.Red = curve;
            filter.Green = curve;
            filter.Blue = curve;
        }
    }
}
