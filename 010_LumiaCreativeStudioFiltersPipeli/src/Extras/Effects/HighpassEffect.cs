using System;
using Lumia.Imaging;
using Lumia.Imaging.Custom;

namespace Lumia.CreativeStudio.FiltersPipeline.Extras.Effects
{
    /// <summary>
    /// The edges of its source: source − blurred source + 128 in each channel, so flat areas
    /// become mid-grey, for soft light blending. The blur radius is 1% of the image's longer side,
    /// so a preview and the full-size picture look alike. The source is set after creation.
    /// </summary>
    public class HighpassEffect : EffectGroupBase
    {
        private const double BlurRadius = 0.01;

        protected override IImageProvider PrepareGroup(IImageProvider groupSource)
        {
            return new Highpass(groupSource);
        }

        private sealed class Highpass : CustomEffectBase
        {
            public Highpass(IImageProvider source)
                : base(source)
            {
            }

            protected override void OnProcess(PixelRegion sourcePixelRegion, PixelRegion targetPixelRegion)
            {
                int width = (int)sourcePixelRegion.ImageSize.Width, height = (int)sourcePixelRegion.ImageSize.Height;
                int radius = Math.Max(1, (int)Math.Round(BlurRadius * Math.Max(width, height)));
                var source = sourcePixelRegion.ImagePixels;
                var target = targetPixelRegion.ImagePixels;
                var blurred = BoxBlur.Blur(source, width, height, radius);

                targetPixelRegion.ForEachRow(sourcePixelRegion, (sourceIndex, targetIndex, rowWidth, startPosition) =>
                {
                    for (int i = 0; i < rowWidth; i++)
                    {
                        uint pixel = source[sourceIndex + i], blur = blurred[sourceIndex + i];
                        uint result = pixel & 0xFF000000;
                        for (int shift = 0; shift < 24; shift += 8)
                        {
                            int value = (int)(pixel >> shift & 0xFF) - (int)(blur >> shift & 0xFF) + 128;
                            result |= (uint)Math.Max(0, Math.Min(255, value)) << shift;
                        }
                        target[targetIndex + i] = result;
                    }
                });
            }
        }
    }
}
