// Stand-in for the imaging library's compositing (Lumia.Imaging.Compositing): one image blended over another, under a mask.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging.Compositing
{
    /// <summary>
    /// How a foreground channel f combines with the background channel b below it, both 0 to 1.
    /// </summary>
    public enum BlendFunction
    {
        /// <summary>f.</summary>
        Normal,
        /// <summary>b·f.</summary>
        Multiply,
        /// <summary>2·b·f where b &lt; ½, else 1 − 2·(1 − b)·(1 − f): contrast from the foreground.</summary>
        Overlay,
        /// <summary>A gentle overlay: f below ½ darkens b by up to b·(1 − b), above ½ lightens it toward √b.</summary>
        Softlight,
        /// <summary>min(b, f).</summary>
        Darken,
    }

    /// <summary>
    /// Blends the foreground over the source (the background), at the source's size: each colour
    /// channel becomes b + (blend(b, f) − b)·w, with w the global alpha times the mask's luma
    /// (0 to 255 read as 0 to 1; 1 without a mask); alpha mixes as with Normal. The foreground and
    /// the mask are scaled to the source's size.
    /// </summary>
    public sealed class BlendEffect : IImageProvider, IImageConsumer, IDisposable
    {
        private BlendFunction m_blendFunction;
        private double m_globalAlpha = 1.0;

        public BlendEffect()
        {
        }

        public BlendEffect(IImageProvider source, IImageProvider foreground, BlendFunction blendFunction, double globalAlpha)
        {
            Source = source;
            ForegroundSource = foreground;
            m_blendFunction = blendFunction;
            m_globalAlpha = globalAlpha;
        }

        /// <summary>
        /// The background.
        /// </summary>
        public IImageProvider Source { get; set; }

        public IImageProvider ForegroundSource { get; set; }

        /// <summary>
        /// Where the foreground shows, by luma; null shows it everywhere.
        /// </summary>
        public IImageProvider MaskSource { get; set; }

        /// <summary>
        /// 0 to 1.
        /// </summary>
        public double GlobalAlpha
        {
            set { m_globalAlpha = value; }
        }

        public BlendFunction BlendFunction
        {
            set { m_blendFunction = value; }
        }

        public IAsyncAction PreloadAsync()
        {
            return PreloadCoreAsync().AsAsyncAction();
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return GetBitmapCoreAsync(bitmap).AsAsyncOperation();
        }

        /// <summary>
        /// The source's size.
        /// </summary>
        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return Source.GetInfoAsync();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            bool locked = Source.Lock(renderRequest) & ForegroundSource.Lock(renderRequest);
            return MaskSource == null ? locked : locked & MaskSource.Lock(renderRequest);
        }

        public void Dispose()
        {
            Source = null;
            ForegroundSource = null;
            MaskSource = null;
        }

        private async Task PreloadCoreAsync()
        {
            await Source.PreloadAsync().AsTask().ConfigureAwait(false);
            await ForegroundSource.PreloadAsync().AsTask().ConfigureAwait(false);
            if (MaskSource != null)
            {
                await MaskSource.PreloadAsync().AsTask().ConfigureAwait(false);
            }
        }

        private async Task<Bitmap> GetBitmapCoreAsync(Bitmap bitmap)
        {
            IImageProvider source = Source, foreground = ForegroundSource, mask = MaskSource;
            BlendFunction blendFunction = m_blendFunction;
            double globalAlpha = m_globalAlpha;
            Size size = await Rendering.GetSizeAsync(source).ConfigureAwait(false);
            BgraImage below = await Rendering.RenderAsync(source, size).ConfigureAwait(false);
            BgraImage above = await Rendering.RenderAsync(foreground, size).ConfigureAwait(false);
            BgraImage weights = mask == null ? null : await Rendering.RenderAsync(mask, size).ConfigureAwait(false);
            var blended = new BgraImage(below.Width, below.Height);
            for (int i = 0; i < blended.Pixels.Length; i++)
            {
                double weight = weights == null ? globalAlpha : globalAlpha * ColorConversion.Luma(weights.Pixels[i]) / 255.0;
                uint b = below.Pixels[i], f = above.Pixels[i];
                uint pixel = Mix(b >> 24, f >> 24, weight) << 24;
                for (int shift = 0; shift < 24; shift += 8)
                {
                    double background = ((b >> shift) & 0xff) / 255.0, foregroundValue = ((f >> shift) & 0xff) / 255.0;
                    double value = background + (Blend(blendFunction, background, foregroundValue) - background) * weight;
                    pixel |= (uint)Math.Round(Math.Max(0, Math.Min(1, value)) * 255) << shift;
                }
                blended.Pixels[i] = pixel;
            }
            bitmap.WritePixels(blended);
            return bitmap;
        }

        private static uint Mix(uint below, uint above, double weight)
        {
            return (uint)Math.Round(below + (above - (double)below) * weight);
        }

        private static double Blend(BlendFunction blendFunction, double b, double f)
        {
            switch (blendFunction)
            {
                case BlendFunction.Normal:
                    return f;
                case BlendFunction.Multiply:
                    return b * f;
                case BlendFunction.Overlay:
                    return b < 0.5 ? 2 * b * f : 1 - 2 * (1 - b) * (1 - f);
                case BlendFunction.Softlight:
                    if (f <= 0.5)
                    {
                        return b - (1 - 2 * f) * b * (1 - b);
                    }
                    double d = b <= 0.25 ? ((16 * b - 12) * b + 4) * b : Math.Sqrt(b);
                    return b + (2 * f - 1) * (d - b);
                case BlendFunction.Darken:
                    return Math.Min(b, f);
                default:
                    throw new NotSupportedException("Blend function not supported: " + blendFunction);
            }
        }
    }
}
