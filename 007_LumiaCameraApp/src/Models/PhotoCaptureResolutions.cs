using Lumia.CaptureFramework.Cameras;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Class to hold the resolutions
    /// </summary>
    public class PhotoCaptureResolutions
    {
        private Resolution Low4By3Resolution { get; set; }

        private Resolution High4By3Resolution { get; set; }

        private Resolution Low16By9Resolution { get; set; }

        private Resolution High16By9Resolution { get; set; }

        /// <summary>
        /// Gets low resolution of the specified ratio
        /// </summary>
        /// <param name="ratio">The ratio to be used</param>
        /// <returns>The resolution</returns>
        public Resolution GetLowResolution(Resolution.Ratio ratio)
        {
            // Any ratio other than 16:9, including an unset one, falls back to the 4:3 value.
            return ratio == Resolution.Ratio.Ratio16By9 ? Low16By9Resolution : Low4By3Resolution;
        }

        /// <summary>
        /// Gets high resolution of the specified ratio
        /// </summary>
        /// <param name="ratio">The ratio to be used</param>
        /// <returns>The resolution to be used</returns>
        public Resolution GetHighResolution(Resolution.Ratio ratio)
        {
            return ratio == Resolution.Ratio.Ratio16By9 ? High16By9Resolution : High4By3Resolution;
        }

        /// <summary>
        /// Get max resolution of 16x9 and 4x3 res
        /// </summary>
        /// <returns>The high resolution with more pixels</returns>
        public Resolution GetMaxResolution()
        {
            Resolution width = High4By3Resolution;
            // Compares pixel counts, not widths. For example, 4:3 at 4000x3000 (12,000,000) beats
            // 16:9 at 3840x2160 (8,294,400). On a tie the 16:9 resolution is returned. Both high
            // resolutions must be set first, or this dereferences null when Resolution is a
            // reference type.
            if (width.Width * High4By3Resolution.Height > (High16By9Resolution.Width * High16By9Resolution.Height))
            {
                return High4By3Resolution;
            }
            return High16By9Resolution;
        }

        /// <summary>
        /// Sets high resolution for the specified ratio
        /// </summary>
        /// <param name="ratio">The ratio to be used</param>
        /// <param name="resolution">The resolution to be set</param>
        public void SetHighResolution(Resolution.Ratio ratio, Resolution resolution)
        {
            // As in the getters, every ratio except 16:9 is stored in the 4:3 slot, so setting an
            // unknown ratio overwrites the 4:3 value.
            if (ratio == Resolution.Ratio.Ratio16By9)
            {
                High16By9Resolution = resolution;
            }
            else
            {
                High4By3Resolution = resolution;
            }
        }

        /// <summary>
        /// Sets low resolution for the specified ratio
        /// </summary>
        /// <param name="ratio">The ratio to be used</param>
        /// <param name="resolution">The resolution to be set</param>
        public void SetLowResolution(Resolution.Ratio ratio, Resolution resolution)
        {
            if (ratio == Resolution.Ratio.Ratio16By9)
            {
                Low16By9Resolution = resolution;
            }
            else
            {
                Low4By3Resolution = resolution;
            }
        }
    }
}
