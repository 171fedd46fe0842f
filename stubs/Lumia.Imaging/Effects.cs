// Stand-in for the imaging library's effects (Lumia.Imaging): an animation frame, the effect that applies filters, and the caching effect.
using System;
using System.Collections.Generic;
using System.Threading;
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
    /// The result is scaled to the bitmap. Renderings of one effect run one at a time.
    /// </summary>
    public sealed class FilterEffect : IFilterEffect, IDisposable
    {
        private readonly SemaphoreSlim m_rendering = new SemaphoreSlim(1);

        public FilterEffect()
        {
            Filters = new IFilter[0];
        }

        public FilterEffect(IImageProvider source)
            : this()
        {
            Source = source;
        }

        public IImageProvider Source { get; set; }

        /// <summary>
        /// Enumerated afresh at each rendering; null applies none.
        /// </summary>
        public IEnumerable<IFilter> Filters { get; set; }

        /// <summary>
        /// The image the filters are being applied to, while the effect renders.
        /// </summary>
        internal BgraImage Image { get; set; }

        public IAsyncAction PreloadAsync()
        {
            return Source.PreloadAsync();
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
            return Source.Lock(renderRequest);
        }

        /// <summary>
        /// May be called more than once.
        /// </summary>
        public void Dispose()
        {
            Source = null;
            Image = null;
        }

        private IEnumerable<IFilter> CurrentFilters()
        {
            return Filters ?? new IFilter[0];
        }

        private async Task<ImageProviderInfo> GetInfoCoreAsync()
        {
            Size size = await Rendering.GetSizeAsync(Source).ConfigureAwait(false);
            foreach (IFilter filter in CurrentFilters())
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
            IImageProvider source = Source;
            await m_rendering.WaitAsync().ConfigureAwait(false);
            try
            {
                var request = new RenderRequest();
                source.Lock(request);
                Image = await Rendering.RenderAsync(source).ConfigureAwait(false);
                foreach (IFilter filter in CurrentFilters())
                {
                    await Rendering.RunAsync(filter.PrepareAsync()).ConfigureAwait(false);
                    filter.Lock(request);
                    filter.Apply(this);
                }
                bitmap.WritePixels(Image);
                Image = null;
                return bitmap;
            }
            finally
            {
                m_rendering.Release();
            }
        }
    }

    /// <summary>
    /// Renders its source once, at the source's size, and gives those pixels, scaled to each
    /// bitmap, until it is invalidated or given another source.
    /// </summary>
    public sealed class CachingEffect : IImageProvider, IImageConsumer, IDisposable
    {
        private readonly object m_lock = new object();
        private IImageProvider m_source;
        private Task<BgraImage> m_cache;

        public CachingEffect()
        {
        }

        public CachingEffect(IImageProvider source)
        {
            m_source = source;
        }

        public IImageProvider Source
        {
            get
            {
                return m_source;
            }
            set
            {
                lock (m_lock)
                {
                    m_source = value;
                    m_cache = null;
                }
            }
        }

        /// <summary>
        /// The next rendering renders the source again.
        /// </summary>
        public void Invalidate()
        {
            lock (m_lock)
            {
                m_cache = null;
            }
        }

        public IAsyncAction PreloadAsync()
        {
            return m_source.PreloadAsync();
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return GetBitmapCoreAsync(bitmap).AsAsyncOperation();
        }

        /// <summary>
        /// The cached image's size once there is one, else the source's.
        /// </summary>
        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            Task<BgraImage> cache = m_cache;
            if (cache != null && cache.IsCompletedSuccessfully)
            {
                return Task.FromResult(new ImageProviderInfo(cache.Result.Size)).AsAsyncOperation();
            }
            return m_source.GetInfoAsync();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return m_source.Lock(renderRequest);
        }

        public void Dispose()
        {
            lock (m_lock)
            {
                m_source = null;
                m_cache = null;
            }
        }

        private Task<BgraImage> GetCacheAsync()
        {
            lock (m_lock)
            {
                if (m_cache == null || m_cache.IsFaulted || m_cache.IsCanceled)
                {
                    m_cache = Rendering.RenderAsync(m_source);
                }
                return m_cache;
            }
        }

        private async Task<Bitmap> GetBitmapCoreAsync(Bitmap bitmap)
        {
            bitmap.WritePixels(await GetCacheAsync().ConfigureAwait(false));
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
