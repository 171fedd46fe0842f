using System;
using System.Collections.Generic;
using Windows.Foundation;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.Imaging.Compositing;

namespace Lumia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Blends a grayscale copy of the source over the colour source, so the mask decides which
    /// areas keep colour.
    /// </summary>
    class ColorpopEffect : IDisposable, IImageProvider
    {
        private BlendEffect _blend;

        public ColorpopEffect()
        {
            // Full alpha and normal blending make the mask the only thing mixing grayscale and
            // colour.
            _blend = new BlendEffect
            {
                GlobalAlpha = 1.0,
                BlendFunction = BlendFunction.Normal
            };
        }

        public ColorpopEffect(IImageProvider source) : this()
        {
            _blend.Source = source;
            // The foreground is built from the same source so both layers stay aligned.
            _blend.ForegroundSource = GetBwImage(source);
        }

        public void Dispose()
        {
            Utils.SafeDisposeAndNull(ref _blend);
        }

        public IImageProvider Source
        {
            get { return _blend.Source; }
            set
            {
                _blend.Source = value;
                // The grayscale copy is rebuilt on every set, so it never lags behind the colour
                // source.
                _blend.ForegroundSource = GetBwImage(value);
            }
        }

        public IImageProvider MaskSource
        {
            get { return _blend.MaskSource; }
            set
            {
                _blend.MaskSource = value;
            }
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return _blend.GetBitmapAsync(bitmap, outputOption);
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return _blend.GetInfoAsync();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return _blend.Lock(renderRequest);
        }

        public IAsyncAction PreloadAsync()
        {
            return _blend.PreloadAsync();
        }

        private static IImageProvider GetBwImage(IImageProvider source)
        {
            // The weights sum to about 1.0, keeping overall brightness close to the colour image.
            return new FilterEffect(source)
            {
                Filters = new List<IFilter>
                {
                    new GrayscaleFilter(0.302f, 0.592f, 0.110f, 0)
                }
            };
        }
    }
}
