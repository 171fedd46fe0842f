namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System;
    using System.Runtime.InteropServices.WindowsRuntime;
    using Lumia.Imaging;
    using Lumia.Imaging.Custom;
    using Windows.Foundation;

    /// <summary>
    /// Blurs its source where a weight map says and keeps it sharp elsewhere: each pixel becomes
    /// sharp + (blurred − sharp)·w, with w the map's value at that pixel (0 sharp, 255 blurred).
    /// The blur gathers only the weighted pixels, so a sharp subject does not bleed into the blur
    /// around it. The level (1 to 255) sets the radius, up to 4% of the image's longer side, so a
    /// preview and the full-size picture look alike; the blur is computed at the given fraction of
    /// the image's resolution and scaled back.
    /// </summary>
    internal sealed class MaskedBlurEffect : CustomEffectBase
    {
        private const double MaxBlurRadius = 0.04;

        private readonly Func<Size, byte[]> _weights;
        private readonly double _level;
        private readonly double _resolution;

        /// <param name="source">The image to blur.</param>
        /// <param name="weights">The weight map for an image size: width × height bytes, row after row.</param>
        /// <param name="level">The blur level, 1 to 255.</param>
        /// <param name="resolution">The fraction of the image's resolution the blur is computed at, up to 1.</param>
        public MaskedBlurEffect(IImageProvider source, Func<Size, byte[]> weights, double level, double resolution)
            : base(source)
        {
            _weights = weights;
            _level = level;
            _resolution = resolution;
        }

        protected override void OnProcess(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion)
        {
            var size = sourcePixelRegion.ImageSize;
            int imageWidth = (int)size.Width;
            uint[] sharp = sourcePixelRegion.ImagePixels;
            uint[] target = targetPixelRegion.ImagePixels;
            byte[] weights = _weights(size);
            uint[] blurred = Blur(sharp, size, weights);

            targetPixelRegion.ForEachRow(sourcePixelRegion, (sourceIndex, targetIndex, width, position) =>
            {
                int weightIndex = (int)position.Y * imageWidth + (int)position.X;
                for (int i = 0; i < width; i++)
                {
                    uint pixel = sharp[sourceIndex + i];
                    uint blur = blurred[weightIndex + i];
                    int weight = weights[weightIndex + i];
                    uint result = pixel & 0xFF000000;
                    for (int shift = 0; shift < 24; shift += 8)
                    {
                        int from = (int)(pixel >> shift) & 0xFF, to = (int)(blur >> shift) & 0xFF;
                        result |= (uint)(from + ((to - from) * weight + 127) / 255) << shift;
                    }
                    target[targetIndex + i] = result;
                }
            });
        }

        /// <summary>
        /// The image blurred at the effect's resolution, with each pixel counting by its weight,
        /// scaled back to the image's size.
        /// </summary>
        private uint[] Blur(uint[] pixels, Size size, byte[] imageWeights)
        {
            var blurSize = new Size(Math.Max(1, Math.Round(size.Width * _resolution)), Math.Max(1, Math.Round(size.Height * _resolution)));
            int width = (int)blurSize.Width, height = (int)blurSize.Height;
            int radius = Math.Max(1, (int)Math.Round(_level / 255 * MaxBlurRadius * Math.Max(width, height)));
            uint[] image = Scale(pixels, size, blurSize);
            byte[] weights = blurSize == size ? imageWeights : _weights(blurSize);

            // The weighted colours and the weights are blurred apart; their quotient is the
            // average of the weighted pixels around each one.
            var weighted = new uint[image.Length];
            var coverage = new uint[image.Length];
            for (int i = 0; i < image.Length; i++)
            {
                uint weight = weights[i];
                weighted[i] = 0xFF000000 | ((image[i] >> 16 & 0xFF) * weight / 255) << 16 | ((image[i] >> 8 & 0xFF) * weight / 255) << 8 | (image[i] & 0xFF) * weight / 255;
                coverage[i] = 0xFF000000 | weight * 0x010101;
            }
            weighted = BoxBlur.Blur(weighted, width, height, radius);
            coverage = BoxBlur.Blur(coverage, width, height, radius);

            for (int i = 0; i < image.Length; i++)
            {
                uint total = coverage[i] & 0xFF;
                if (total > 0)
                {
                    image[i] = (image[i] & 0xFF000000)
                               | Math.Min(255u, (weighted[i] >> 16 & 0xFF) * 255 / total) << 16
                               | Math.Min(255u, (weighted[i] >> 8 & 0xFF) * 255 / total) << 8
                               | Math.Min(255u, (weighted[i] & 0xFF) * 255 / total);
                }
            }
            return Scale(image, blurSize, size);
        }

        /// <summary>
        /// A new array of the pixels scaled to the new size, as a bitmap scales them.
        /// </summary>
        private static uint[] Scale(uint[] pixels, Size size, Size newSize)
        {
            if (size == newSize)
            {
                return (uint[])pixels.Clone();
            }
            var bytes = new byte[pixels.Length * 4];
            System.Buffer.BlockCopy(pixels, 0, bytes, 0, bytes.Length);
            var source = new Bitmap(size, ColorMode.Bgra8888, (uint)size.Width * 4, bytes.AsBuffer());
            var scaled = new Bitmap(newSize, ColorMode.Bgra8888);
            scaled.CopyDataFrom(source);
            var result = new uint[(int)newSize.Width * (int)newSize.Height];
            System.Buffer.BlockCopy(scaled.Buffers[0].Buffer.ToArray(), 0, result, 0, result.Length * 4);
            return result;
        }
    }
}
