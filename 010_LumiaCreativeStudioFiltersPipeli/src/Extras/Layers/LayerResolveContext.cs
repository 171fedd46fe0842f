using Windows.Foundation;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.FiltersPipeline.Extras.Layers
{
    /// <summary>
    /// What a layer's image is made from: the image of the layers below it, and the size to make
    /// images of its own at.
    /// </summary>
    public sealed class LayerResolveContext
    {
        internal LayerResolveContext(IImageProvider backgroundImage, Size renderSize)
        {
            BackgroundImage = backgroundImage;
            RenderSize = renderSize;
        }

        public IImageProvider BackgroundImage { get; private set; }

        public Size RenderSize { get; private set; }
    }
}
