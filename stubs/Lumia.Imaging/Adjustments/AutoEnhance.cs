// Stand-in for the imaging library's automatic enhancement (Lumia.Imaging.Adjustments.AutoEnhanceFilter): levels, local contrast and white balance.
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;

namespace Lumia.Imaging.Adjustments
{
    /// <summary>
    /// A fixed white balance for a kind of light.
    /// </summary>
    public enum WhiteBalanceMode
    {
        /// <summary>The blue light of an overcast sky made up for: red ×1.07, green ×1.02, blue ×0.90.</summary>
        Cloudy,
    }

    /// <summary>
    /// Enhances a photo in four steps, in this order, computed over the whole image:
    /// each channel scaled by 255 / the white reference's channel (white changes nothing);
    /// with auto levels, the luminance range from the 0.5th to the 99.5th percentile stretched
    /// half way to 0..255, every channel by the same line, at most ×1.5 about the range's middle;
    /// with local boost, when the image is plain (luminance standard deviation under 64), its
    /// luminance detail (luminance minus its box blur, radius a sixteenth of the shorter side)
    /// added to every channel, up to 0.3 of it, in full below a deviation of 32;
    /// then the white balance mode's channel factors.
    /// </summary>
    public sealed class AutoEnhanceFilter : IFilter
    {
        private const double LowPercentile = 0.005;
        private const double HighPercentile = 0.995;
        private const double MaximumGain = 1.5;
        private const double PlainDeviation = 64;
        private const double FullBoostDeviation = 32;
        private const double MaximumBoost = 0.3;

        private readonly bool m_autoLevels;
        private readonly bool m_localBoost;
        private readonly Color m_whiteReference;

        public AutoEnhanceFilter(bool autoLevels, bool localBoost, Color whiteReference)
        {
            m_autoLevels = autoLevels;
            m_localBoost = localBoost;
            m_whiteReference = whiteReference;
        }

        /// <summary>
        /// Cloudy, the one mode, unless set.
        /// </summary>
        public WhiteBalanceMode WhiteBalanceMode { get; set; }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            var effect = (FilterEffect)filterEffect;
            BgraImage image = effect.Image;
            int count = image.Pixels.Length;
            var red = new double[count];
            var green = new double[count];
            var blue = new double[count];
            double redScale = 255.0 / Math.Max((byte)1, m_whiteReference.R);
            double greenScale = 255.0 / Math.Max((byte)1, m_whiteReference.G);
            double blueScale = 255.0 / Math.Max((byte)1, m_whiteReference.B);
            for (int i = 0; i < count; i++)
            {
                uint pixel = image.Pixels[i];
                red[i] = PixelMapping.Red(pixel) * redScale;
                green[i] = PixelMapping.Green(pixel) * greenScale;
                blue[i] = PixelMapping.Blue(pixel) * blueScale;
            }

            if (m_autoLevels && count > 0)
            {
                StretchLevels(red, green, blue);
            }
            if (m_localBoost && count > 0)
            {
                BoostLocalContrast(image.Width, image.Height, red, green, blue);
            }

            double[] balance = BalanceFactors(WhiteBalanceMode);
            var result = new BgraImage(image.Width, image.Height);
            for (int i = 0; i < count; i++)
            {
                result.Pixels[i] = PixelMapping.Pixel(image.Pixels[i], red[i] * balance[0], green[i] * balance[1], blue[i] * balance[2]);
            }
            effect.Image = result;
        }

        /// <summary>
        /// The image is enhanced when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        /// <summary>
        /// The mode's factors for red, green and blue.
        /// </summary>
        private static double[] BalanceFactors(WhiteBalanceMode mode)
        {
            switch (mode)
            {
                case WhiteBalanceMode.Cloudy:
                    return new[] { 1.07, 1.02, 0.90 };
                default:
                    throw new NotSupportedException("White balance mode not supported: " + mode);
            }
        }

        private static void StretchLevels(double[] red, double[] green, double[] blue)
        {
            int count = red.Length;
            var histogram = new int[256];
            for (int i = 0; i < count; i++)
            {
                histogram[PixelMapping.Clamp(PixelMapping.Luma(red[i], green[i], blue[i]))]++;
            }
            double low = Percentile(histogram, count, LowPercentile), high = Percentile(histogram, count, HighPercentile);
            double from = low / 2, to = high + (255 - high) / 2;
            double gain = Math.Min(MaximumGain, 255 / Math.Max(1, to - from)), middle = (from + to) / 2;
            for (int i = 0; i < count; i++)
            {
                red[i] = 127.5 + (red[i] - middle) * gain;
                green[i] = 127.5 + (green[i] - middle) * gain;
                blue[i] = 127.5 + (blue[i] - middle) * gain;
            }
        }

        /// <summary>
        /// The lowest value with at least the fraction of the pixels at or below it.
        /// </summary>
        private static int Percentile(int[] histogram, int count, double fraction)
        {
            long needed = (long)Math.Ceiling(count * fraction), seen = 0;
            for (int value = 0; value < histogram.Length; value++)
            {
                seen += histogram[value];
                if (seen >= needed && seen > 0)
                {
                    return value;
                }
            }
            return histogram.Length - 1;
        }

        private static void BoostLocalContrast(int width, int height, double[] red, double[] green, double[] blue)
        {
            int count = red.Length;
            var luma = new double[count];
            double sum = 0, squares = 0;
            for (int i = 0; i < count; i++)
            {
                luma[i] = PixelMapping.Luma(Math.Max(0, Math.Min(255, red[i])), Math.Max(0, Math.Min(255, green[i])), Math.Max(0, Math.Min(255, blue[i])));
                sum += luma[i];
                squares += luma[i] * luma[i];
            }
            double mean = sum / count, deviation = Math.Sqrt(Math.Max(0, squares / count - mean * mean));
            double amount = MaximumBoost * Math.Max(0, Math.Min(1, (PlainDeviation - deviation) / (PlainDeviation - FullBoostDeviation)));
            if (amount == 0)
            {
                return;
            }

            // Sums over the rectangle from (0, 0) to each pixel, for box means in constant time.
            int radius = Math.Max(1, Math.Min(width, height) / 16);
            var sums = new double[(width + 1) * (height + 1)];
            for (int y = 0; y < height; y++)
            {
                double row = 0;
                for (int x = 0; x < width; x++)
                {
                    row += luma[y * width + x];
                    sums[(y + 1) * (width + 1) + x + 1] = sums[y * (width + 1) + x + 1] + row;
                }
            }
            for (int y = 0; y < height; y++)
            {
                int top = Math.Max(0, y - radius), bottom = Math.Min(height, y + radius + 1);
                for (int x = 0; x < width; x++)
                {
                    int left = Math.Max(0, x - radius), right = Math.Min(width, x + radius + 1);
                    double box = sums[bottom * (width + 1) + right] - sums[top * (width + 1) + right]
                        - sums[bottom * (width + 1) + left] + sums[top * (width + 1) + left];
                    double detail = amount * (luma[y * width + x] - box / ((bottom - top) * (right - left)));
                    int i = y * width + x;
                    red[i] += detail;
                    green[i] += detail;
                    blue[i] += detail;
                }
            }
        }
    }
}
