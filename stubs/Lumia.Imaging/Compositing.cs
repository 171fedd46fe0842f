// Stand-in for the imaging library's compositing (Lumia.Imaging.Compositing): one image blended over another.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging.Compositing
{
    public enum BlendFunction
    {
        /// <summary>The foreground over the source, weighed by the global alpha.</summary>
        Normal,
    }

    /// <summary>
    /// Blends the foreground, rendered at the source's size, over the source. Normal gives each
    /// channel as source·(1 − α) + foreground·α for the global alpha α.
    /// </summary>
    public sealed class BlendEffect : IImageProvider, IDisposable
    {
        private IImageProvider m_source;
        private IImageProvider m_foreground;
        private readonly BlendFunction m_blendFunction;
        private readonly double m_globalAlpha;

        public BlendEffect(IImageProvider source, IImageProvider foreground, BlendFunction blendFunction, double globalAlpha)
        {
            m_source = source;
            m_foreground = foreground;
            m_blendFunction = blendFunction;
            m_globalAlpha = globalAlpha;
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
            return m_source.GetInfoAsync();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return m_source.Lock(renderRequest) & m_foreground.Lock(renderRequest);
        }

        public void Dispose()
        {
            m_source = null;
            m_foreground = null;
        }

        private async Task PreloadCoreAsync()
        {
            await m_source.PreloadAsync();
            await m_foreground.PreloadAsync();
        }

        private async Task<Bitmap> GetBitmapCoreAsync(Bitmap bitmap)
        {
            if (m_blendFunction != BlendFunction.Normal)
            {
                throw new NotSupportedException("Blend function not supported: " + m_blendFunction);
            }
            Size size = await Rendering.GetSizeAsync(m_source);
            BgraImage source = await Rendering.RenderAsync(m_source, size);
            BgraImage foreground = await Rendering.RenderAsync(m_foreground, size);
            var blended = new BgraImage(source.Width, source.Height);
            for (int i = 0; i < blended.Pixels.Length; i++)
            {
                for (int shift = 0; shift < 32; shift += 8)
                {
                    double below = (source.Pixels[i] >> shift) & 0xff, above = (foreground.Pixels[i] >> shift) & 0xff;
                    blended.Pixels[i] |= (uint)Math.Round(below * (1 - m_globalAlpha) + above * m_globalAlpha) << shift;
                }
            }
            bitmap.WritePixels(blended);
            return bitmap;
        }
    }
}
