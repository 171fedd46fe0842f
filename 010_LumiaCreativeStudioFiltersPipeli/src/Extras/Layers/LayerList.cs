using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.Imaging;
using Lumia.Imaging.Compositing;

namespace Lumia.CreativeStudio.FiltersPipeline.Extras.Layers
{
    /// <summary>
    /// Layers over a background, in the order they were added: each layer's image is blended over
    /// the image made so far with its style's blend function and opacity. The result has the
    /// background's size.
    /// </summary>
    public class LayerList : IDisposable
    {
        private readonly List<Layer> _layers = new List<Layer>();

        public LayerList()
        {
        }

        public LayerList(params Layer[] layers)
        {
            AddRange(layers);
        }

        public void AddRange(params Layer[] layers)
        {
            _layers.AddRange(layers);
        }

        /// <summary>
        /// The layers over the background, made at the size of the picture it stands for.
        /// </summary>
        public IAsyncOperation<IImageProvider> ToImageProvider(IImageProvider background, Size backgroundSize)
        {
            return ToImageProvider(background, backgroundSize, backgroundSize);
        }

        /// <summary>
        /// The layers over the background; images of their own, such as grain or a vignette, are
        /// made at the render size and scaled to the background.
        /// </summary>
        public IAsyncOperation<IImageProvider> ToImageProvider(IImageProvider background, Size backgroundSize, Size renderSize)
        {
            return ToImageProviderAsync(background, renderSize).AsAsyncOperation();
        }

        public void Dispose()
        {
            foreach (var layer in _layers)
            {
                layer.Dispose();
            }
            _layers.Clear();
        }

        private async Task<IImageProvider> ToImageProviderAsync(IImageProvider background, Size renderSize)
        {
            var image = background;
            foreach (var layer in _layers)
            {
                // Cached, so that the image below renders once though both the blend and the
                // layer read it.
                var below = new CachingEffect(image);
                var layerImage = await layer.ResolveAsync(new LayerResolveContext(below, renderSize)).ConfigureAwait(false);
                image = new BlendEffect(below, layerImage, layer.Style.BlendFunction, layer.Style.Opacity);
            }
            return image;
        }
    }
}
