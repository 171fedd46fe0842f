// Stand-in for the imaging library's core interfaces (Lumia.Imaging): each declares the members the managed half implements or calls.
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.Imaging
{
    /// <summary>
    /// Anything that gives an image: a source, an effect, a group.
    /// </summary>
    public interface IImageProvider
    {
        IAsyncAction PreloadAsync();

        /// <summary>
        /// Draws the image into the bitmap, scaled to the bitmap's size, in the bitmap's colour mode.
        /// </summary>
        IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption);

        IAsyncOperation<ImageProviderInfo> GetInfoAsync();

        bool Lock(RenderRequest renderRequest);
    }

    /// <summary>
    /// Anything that takes an image from a source.
    /// </summary>
    public interface IImageConsumer
    {
        IImageProvider Source { get; set; }
    }

    /// <summary>
    /// A source with several frames, one of them active.
    /// </summary>
    public interface IActiveFrame
    {
        uint FrameIndex { get; set; }
    }

    /// <summary>
    /// A source whose size can be asked for, and set where CanSetSize says so.
    /// </summary>
    public interface IImageSize
    {
        Size Size { get; set; }

        bool CanSetSize { get; }
    }

    /// <summary>
    /// A filter that a <see cref="FilterEffect"/> applies to its image.
    /// </summary>
    public interface IFilter
    {
        IAsyncAction PrepareAsync();

        /// <summary>
        /// Applies the filter to the image the effect holds.
        /// </summary>
        void Apply(IFilterEffect filterEffect);

        bool Lock(RenderRequest renderRequest);
    }

    /// <summary>
    /// The effect that filters are applied to: its source's image, through its filters in order.
    /// </summary>
    public interface IFilterEffect : IImageConsumer, IImageProvider
    {
        IEnumerable<IFilter> Filters { get; set; }
    }

    /// <summary>
    /// A bitmap whose pixels can be read.
    /// </summary>
    public interface IReadableBitmap
    {
    }

    /// <summary>
    /// Gives the bytes of an encoded image when asked.
    /// </summary>
    public interface IBufferProvider
    {
        IAsyncOperation<IBuffer> GetAsync();
    }
}
