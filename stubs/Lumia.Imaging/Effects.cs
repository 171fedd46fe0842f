// Stand-in for the imaging library's effects (Lumia.Imaging): an animation frame, and the effect that applies filters.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging
{
    /// <summary>
    /// A frame of an animation: its source's image, with how long and where it shows.
    /// </summary>
    public sealed class AnimationFrame : IImageProvider
    {
        private readonly IImageProvider m_source;

        public AnimationFrame(IImageProvider source)
        {
            m_source = source;
        }

        /// <summary>
        /// Milliseconds.
        /// </summary>
        public int Duration { get; set; }

        public Point Position { get; set; }

        public AnimationFrameDithering Dithering { get; set; }

        public IAsyncAction PreloadAsync()
        {
            return m_source.PreloadAsync();
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return m_source.GetBitmapAsync(bitmap, outputOption);
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return m_source.GetInfoAsync();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return m_source.Lock(renderRequest);
        }
    }

    /// <summary>
    /// Renders its source at the source's size, then applies its filters to the image one after
    /// the other: each filter's Apply replaces <see cref="Image"/>, perhaps by one of another size.
    /// The result is scaled to the bitmap.
    /// </summary>
    public sealed class FilterEffect : IFilterEffect, IImageProvider, IDisposable
    {
        private IImageProvider m_source;

        public FilterEffect(IImageProvider source)
        {
            m_source = source;
            Filters = new IFilter[0];
        }

        public IEnumerable<IFilter> Filters { get; set; }

        /// <summary>
        /// The image the filters are being applied to, while the effect renders.
        /// </summary>
        internal BgraImage Image { get; set; }

        public IAsyncAction PreloadAsync()
        {
            return m_source.PreloadAsync();
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return GetBitmapCoreAsync(bitmap).AsAsyncOperation();
        }

        /// <summary>
        /// The size the filters make of the source's size.
        /// </summary>
        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return GetInfoCoreAsync().AsAsyncOperation();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return m_source.Lock(renderRequest);
        }

        public void Dispose()
        {
            m_source = null;
            Image = null;
        }

        private async Task<ImageProviderInfo> GetInfoCoreAsync()
        {
            Size size = await Rendering.GetSizeAsync(m_source);
            foreach (IFilter filter in Filters)
            {
                var resizing = filter as IResizingFilter;
                if (resizing != null)
                {
                    size = resizing.GetOutputSize(size);
                }
            }
            return new ImageProviderInfo(size);
        }

        private async Task<Bitmap> GetBitmapCoreAsync(Bitmap bitmap)
        {
            var request = new RenderRequest();
            m_source.Lock(request);
            Image = await Rendering.RenderAsync(m_source, await Rendering.GetSizeAsync(m_source));
            foreach (IFilter filter in Filters)
            {
                await Rendering.RunAsync(filter.PrepareAsync());
                filter.Lock(request);
                filter.Apply(this);
            }
            bitmap.WritePixels(Image);
            return bitmap;
        }
    }

    /// <summary>
    /// A filter that changes the image's size, so that a <see cref="FilterEffect"/> can tell its
    /// size without rendering.
    /// </summary>
    internal interface IResizingFilter
    {
        /// <summary>
        /// The size of the image the filter makes of one of the given size.
        /// </summary>
        Size GetOutputSize(Size inputSize);
    }
}
