// Stand-in for the imaging library's colour adjustments (Lumia.Imaging.Adjustments): grayscale, hue and saturation, temperature and tint, vibrance, contrast.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging.Adjustments
{
    /// <summary>
    /// Writes Y = r·R + g·G + b·B + constant·255, rounded and clamped to 0..255, to red, green and
    /// blue; alpha is kept. Without arguments the weights are the luma ones (0.299, 0.587, 0.114, 0).
    /// </summary>
    public sealed class GrayscaleFilter : IFilter
    {
        private readonly double m_red;
        private readonly double m_green;
        private readonly double m_blue;
        private readonly double m_constant;

        public GrayscaleFilter()
            : this(PixelMapping.RedLuma, PixelMapping.GreenLuma, PixelMapping.BlueLuma, 0)
        {
        }

        public GrayscaleFilter(double r, double g, double b, double constant)
        {
            m_red = r;
            m_green = g;
            m_blue = b;
            m_constant = constant;
        }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            PixelMapping.Apply(filterEffect, pixel =>
            {
                double y = m_red * PixelMapping.Red(pixel) + m_green * PixelMapping.Green(pixel) + m_blue * PixelMapping.Blue(pixel) + m_constant * 255;
                return PixelMapping.Pixel(pixel, y, y, y);
            });
        }

        /// <summary>
        /// The image is mapped when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }
    }

    /// <summary>
    /// Turns each pixel's colour around the grey axis by the hue, then moves it from its luma L
    /// by the saturation: c' = L + (c − L)·(1 + saturation), so −1 gives grey, 0 keeps the colour
    /// and positive values boost it. The hue is on the saturation's scale, −1..1 for a turn of
    /// −180°..180° (positive turns red towards green); 0 keeps the hue.
    /// </summary>
    public sealed class HueSaturationFilter : IFilter
    {
        private readonly double m_hue;

        public HueSaturationFilter()
        {
        }

        public HueSaturationFilter(double hue, double saturation)
        {
            m_hue = hue;
            Saturation = saturation;
        }

        public double Saturation { get; set; }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            // Rotation about the unit vector (1, 1, 1)/√3.
            double angle = m_hue * Math.PI;
            double cos = Math.Cos(angle), third = (1 - cos) / 3, sin = Math.Sin(angle) / Math.Sqrt(3);
            double same = cos + third, next = third + sin, previous = third - sin;
            double factor = 1 + Saturation;
            PixelMapping.Apply(filterEffect, pixel =>
            {
                double r = PixelMapping.Red(pixel), g = PixelMapping.Green(pixel), b = PixelMapping.Blue(pixel);
                double turnedR = same * r + previous * g + next * b;
                double turnedG = next * r + same * g + previous * b;
                double turnedB = previous * r + next * g + same * b;
                double luma = PixelMapping.Luma(turnedR, turnedG, turnedB);
                return PixelMapping.Pixel(pixel, luma + (turnedR - luma) * factor, luma + (turnedG - luma) * factor, luma + (turnedB - luma) * factor);
            });
        }

        /// <summary>
        /// The image is mapped when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }
    }

    /// <summary>
    /// Warms or cools, and shifts between green and magenta, both −1..1: red ×(1 + 0.25·temperature),
    /// blue ×(1 − 0.25·temperature), green ×(1 − 0.25·tint) (positive tint towards magenta).
    /// </summary>
    public sealed class TemperatureAndTintFilter : IFilter
    {
        private const double Strength = 0.25;

        private readonly double m_tint;

        public TemperatureAndTintFilter(double temperature, double tint)
        {
            Temperature = temperature;
            m_tint = tint;
        }

        public double Temperature { get; set; }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            double red = 1 + Strength * Temperature, green = 1 - Strength * m_tint, blue = 1 - Strength * Temperature;
            PixelMapping.Apply(filterEffect, pixel =>
                PixelMapping.Pixel(pixel, red * PixelMapping.Red(pixel), green * PixelMapping.Green(pixel), blue * PixelMapping.Blue(pixel)));
        }

        /// <summary>
        /// The image is mapped when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }
    }

    /// <summary>
    /// Boosts saturation, the more the less saturated a pixel is: c' = L + (c − L)·(1 + level·(1 − s)/2)
    /// for the pixel's luma L and chroma s = (max − min)/255. Level 0..1.6; 0 changes nothing.
    /// </summary>
    public sealed class VibranceFilter : IFilter
    {
        public double Level { get; set; }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            double level = Level;
            PixelMapping.Apply(filterEffect, pixel =>
            {
                double r = PixelMapping.Red(pixel), g = PixelMapping.Green(pixel), b = PixelMapping.Blue(pixel);
                double chroma = (Math.Max(r, Math.Max(g, b)) - Math.Min(r, Math.Min(g, b))) / 255;
                double factor = 1 + level * (1 - chroma) / 2;
                double luma = PixelMapping.Luma(r, g, b);
                return PixelMapping.Pixel(pixel, luma + (r - luma) * factor, luma + (g - luma) * factor, luma + (b - luma) * factor);
            });
        }

        /// <summary>
        /// The image is mapped when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }
    }

    /// <summary>
    /// Spreads each channel from mid-grey: c' = 128 + (c − 128)·f, with f = 1 + level for a
    /// negative level (−1 gives flat grey) and f = 1 + 3·level for a positive one (1 gives ×4).
    /// </summary>
    public sealed class ContrastFilter : IFilter
    {
        private const double MidGrey = 128;

        private readonly double m_level;

        public ContrastFilter(double level)
        {
            m_level = level;
        }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            double factor = m_level < 0 ? 1 + m_level : 1 + 3 * m_level;
            PixelMapping.Apply(filterEffect, pixel => PixelMapping.Pixel(pixel,
                MidGrey + (PixelMapping.Red(pixel) - MidGrey) * factor,
                MidGrey + (PixelMapping.Green(pixel) - MidGrey) * factor,
                MidGrey + (PixelMapping.Blue(pixel) - MidGrey) * factor));
        }

        /// <summary>
        /// The image is mapped when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }
    }

    /// <summary>
    /// What the adjustments share: a filter effect's image mapped pixel by pixel, and the pixel's
    /// channels (0xAARRGGBB).
    /// </summary>
    internal static class PixelMapping
    {
        public const double RedLuma = 0.299;
        public const double GreenLuma = 0.587;
        public const double BlueLuma = 0.114;

        /// <summary>
        /// Replaces the effect's image by a new one, each pixel mapped, rows in parallel.
        /// </summary>
        public static void Apply(IFilterEffect filterEffect, Func<uint, uint> map)
        {
            var effect = (FilterEffect)filterEffect;
            BgraImage image = effect.Image;
            var mapped = new BgraImage(image.Width, image.Height);
            Parallel.For(0, image.Height, y =>
            {
                for (int i = y * image.Width; i < (y + 1) * image.Width; i++)
                {
                    mapped.Pixels[i] = map(image.Pixels[i]);
                }
            });
            effect.Image = mapped;
        }

        public static uint Red(uint pixel)
        {
            return (pixel >> 16) & 0xff;
        }

        public static uint Green(uint pixel)
        {
            return (pixel >> 8) & 0xff;
        }

        public static uint Blue(uint pixel)
        {
            return pixel & 0xff;
        }

        public static double Luma(double r, double g, double b)
        {
            return RedLuma * r + GreenLuma * g + BlueLuma * b;
        }

        /// <summary>
        /// A pixel with the alpha of the given one and the channels rounded and clamped to 0..255.
        /// </summary>
        public static uint Pixel(uint alphaFrom, double r, double g, double b)
        {
            return (alphaFrom & 0xff000000) | Clamp(r) << 16 | Clamp(g) << 8 | Clamp(b);
        }

        public static uint Clamp(double value)
        {
            return (uint)Math.Max(0, Math.Min(255, Math.Round(value)));
        }
    }
}
