using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.FiltersPipeline.Extras.Layers
{
    /// <summary>
    /// A layer of a <see cref="LayerList"/>: an image made afresh for each rendering from the
    /// context, and blended over the image below it with the layer's style.
    /// </summary>
    public class Layer : IDisposable
    {
        private readonly Func<LayerResolveContext, Task<IImageProvider>> _imageProvider;

        public Layer(LayerStyle style, Func<LayerResolveContext, IImageProvider> imageProvider)
            : this(style, context => Task.FromResult(imageProvider(context)))
        {
        }

        public Layer(LayerStyle style, Func<LayerResolveContext, IAsyncOperation<IImageProvider>> imageProvider)
            : this(style, context => imageProvider(context).AsTask())
        {
        }

        public Layer(LayerStyle style, Func<LayerResolveContext, Task<IImageProvider>> imageProvider)
        {
            Style = style;
            _imageProvider = imageProvider;
        }

        internal LayerStyle Style { get; private set; }

        internal Task<IImageProvider> ResolveAsync(LayerResolveContext context)
        {
            return _imageProvider(context);
        }

        public virtual void Dispose()
        {
        }
    }
}
