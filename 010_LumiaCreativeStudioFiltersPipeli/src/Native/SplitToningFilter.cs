using System;
using Lumia.Imaging;
using Lumia.Imaging.Custom;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    /// <summary>
    /// Tints the shadows with one hue and the highlights with another. Hues are in degrees
    /// (0 red, 120 green, 240 blue), saturations 0 (no tint) to 100.
    /// </summary>
    public class SplitToningFilter : CustomFilterBase
    {
        public SplitToningFilter()
            : base(new Margins(), false, new[] { ColorMode.Bgra8888 })
        {
        }

        public double ShadowsHue { get; set; }

        public double ShadowsSaturation { get; set; }

        public double HighlightsHue { get; set; }

        public double HighlightsSaturation { get; set; }

        /// <summary>
        /// Each pixel gets the tint of its hue with the brightness taken out, so that it changes
        /// colour and not lightness: the shadows' tint by the saturation times (1 - L)², the
        /// highlights' by the saturation times L², L being the pixel's luma from 0 to 1.
        /// </summary>
        protected override void OnProcess(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion)
        {
            double[] shadows = GetTint(ShadowsHue, ShadowsSaturation);
            double[] highlights = GetTint(HighlightsHue, HighlightsSaturation);
            targetPixelRegion.MapPixels(sourcePixelRegion, pixel =>
            {
                double r = (pixel >> 16 & 0xFF) / 255.0;
                double g = (pixel >> 8 & 0xFF) / 255.0;
                double b = (pixel & 0xFF) / 255.0;
                double luma = Luma(r, g, b);
                double shadowWeight = (1 - luma) * (1 - luma);
                double highlightWeight = luma * luma;
                return (pixel & 0xFF000000)
                    | ToChannel(r + shadowWeight * shadows[0] + highlightWeight * highlights[0]) << 16
                    | ToChannel(g + shadowWeight * shadows[1] + highlightWeight * highlights[1]) << 8
                    | ToChannel(b + shadowWeight * shadows[2] + highlightWeight * highlights[2]);
            });
        }

        /// <summary>
        /// The fully saturated colour of the hue less its luma, times the saturation: what the tint
        /// adds to red, green and blue.
        /// </summary>
        private static double[] GetTint(double hue, double saturation)
        {
            double sector = ((hue % 360 + 360) % 360) / 60;
            double rising = sector - Math.Floor(sector);
            double[] color;
            switch ((int)sector)
            {
                case 0: color = new[] { 1, rising, 0 }; break;
                case 1: color = new[] { 1 - rising, 1, 0 }; break;
                case 2: color = new[] { 0, 1, rising }; break;
                case 3: color = new[] { 0, 1 - rising, 1 }; break;
                case 4: color = new[] { rising, 0, 1 }; break;
                default: color = new[] { 1, 0, 1 - rising }; break;
            }

            double luma = Luma(color[0], color[1], color[2]);
            double amount = saturation / 100;
            for (int i = 0; i < 3; i++)
            {
                color[i] = (color[i] - luma) * amount;
            }
            return color;
        }

        private static double Luma(double r, double g, double b)
        {
            return 0.299 * r + 0.587 * g + 0.114 * b;
        }

        private static uint ToChannel(double value)
        {
            return (uint)Math.Round(255 * Math.Max(0, Math.Min(1, value)));
        }
    }
}
