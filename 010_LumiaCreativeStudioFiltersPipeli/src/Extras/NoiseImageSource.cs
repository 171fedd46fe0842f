using System;
using Windows.Foundation;
using Lumia.Imaging.Custom;

namespace Lumia.CreativeStudio.FiltersPipeline.Extras
{
    /// <summary>
    /// Grain for overlay blending: opaque grey pixels of 128 plus a random value from −amplitude
    /// to amplitude (0 to 127), the same in red, green and blue. The same size always gives the
    /// same grain.
    /// </summary>
    public class NoiseImageSource : CustomImageSourceBase
    {
        private const int Seed = 1;

        private readonly int _amplitude;

        public NoiseImageSource(Size renderSize, int amplitude)
            : base(renderSize)
        {
            _amplitude = amplitude;
        }

        protected override void OnProcess(PixelRegion pixelRegion)
        {
            var random = new Random(Seed);
            var pixels = pixelRegion.ImagePixels;
            pixelRegion.ForEachRow((startIndex, width, startPosition) =>
            {
                for (int i = 0; i < width; i++)
                {
                    uint gray = (uint)(128 + random.Next(-_amplitude, _amplitude + 1));
                    pixels[startIndex + i] = 0xFF000000 | gray * 0x010101;
                }
            });
        }
    }
}
