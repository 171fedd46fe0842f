using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.FiltersPipeline.Extras.Layers
{
    /// <summary>
    /// A layer made from the image below it: that image through filters, or through an effect
    /// whose source the layer sets.
    /// </summary>
    public class AdjustmentLayer : Layer
    {
        private IImageProvider _effect;

        public AdjustmentLayer(LayerStyle style, params IFilter[] filters)
            : base(style, context => new FilterEffect(context.BackgroundImage) { Filters = filters })
        {
        }

        public AdjustmentLayer(LayerStyle style, Task<IFilter> filter)
            : base(style, async context => new FilterEffect(context.BackgroundImage) { Filters = new[] { await filter.ConfigureAwait(false) } })
        {
        }

        /// <summary>
        /// The effect, an <see cref="IImageConsumer"/>, gets the image below as its source each
        /// time; the layer disposes of it.
        /// </summary>
        public AdjustmentLayer(LayerStyle style, IImageProvider effect)
            : base(style, context => SetSource(effect, context))
        {
            _effect = effect;
        }

        public AdjustmentLayer(LayerStyle style, Func<LayerResolveContext, IAsyncOperation<IImageProvider>> imageProvider)
            : base(style, imageProvider)
        {
        }

        public override void Dispose()
        {
            Utils.SafeDisposeAndNull(ref _effect);
        }

        private static IImageProvider SetSource(IImageProvider effect, LayerResolveContext context)
        {
            ((IImageConsumer)effect).Source = context.BackgroundImage;
            return effect;
        }
    }
}
