// Stand-in for the imaging library's custom adapters (Lumia.Imaging.Custom): they run the managed custom classes' callbacks inside a pipeline.
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.Imaging.Custom
{
    /// <summary>
    /// Renders the source at the output size into the effect's source buffer, has the effect
    /// process the whole image, and copies its target buffer to the output.
    /// </summary>
    public sealed class CustomEffectAdapter : IDisposable
    {
        private ICustomEffect m_effect;
        private Task m_loading;

        public CustomEffectAdapter(IImageProvider outer, ICustomEffect effect, IImageProvider source)
        {
            m_effect = effect;
            Source = source;
        }

        public IImageProvider Source { get; set; }

        public IAsyncAction PreloadAsync()
        {
            return PreloadCoreAsync().AsAsyncAction();
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return Source.GetInfoAsync();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return Source.Lock(renderRequest);
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return GetBitmapCoreAsync(bitmap).AsAsyncOperation();
        }

        public void Dispose()
        {
            m_effect = null;
            Source = null;
        }

        private Task LoadAsync()
        {
            return m_loading ?? (m_loading = Rendering.RunAsync(m_effect.LoadAsync()));
        }

        private async Task PreloadCoreAsync()
        {
            await LoadAsync().ConfigureAwait(false);
            await Source.PreloadAsync().AsTask().ConfigureAwait(false);
        }

        private async Task<Bitmap> GetBitmapCoreAsync(Bitmap bitmap)
        {
            await LoadAsync().ConfigureAwait(false);
            BgraImage source = await Rendering.RenderAsync(Source, bitmap.Size).ConfigureAwait(false);
            source.ToBytes().CopyTo(m_effect.ProvideSourceBuffer(source.Size));
            IBuffer target = m_effect.ProvideTargetBuffer(source.Size);
            m_effect.Process(new Rect(0, 0, source.Width, source.Height));
            bitmap.WritePixels(BgraImage.FromBytes(source.Width, source.Height, target.ToArray()));
            return bitmap;
        }
    }

    /// <summary>
    /// Has the source fill its buffer at its size, once until invalidated or resized.
    /// </summary>
    public sealed class CustomImageSourceAdapter : IDisposable
    {
        private ICustomImageSource m_source;
        private Size m_size;
        private Task m_loading;
        private BgraImage m_image;

        public CustomImageSourceAdapter(IImageProvider outer, ICustomImageSource source, Size size)
        {
            m_source = source;
            m_size = size;
        }

        /// <summary>
        /// The source makes its pixels at whatever size it is given.
        /// </summary>
        public bool CanSetSize
        {
            get { return true; }
        }

        public Size Size
        {
            get
            {
                return m_size;
            }
            set
            {
                m_size = value;
                m_image = null;
            }
        }

        public IAsyncAction PreloadAsync()
        {
            return LoadAsync().AsAsyncAction();
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return Task.FromResult(new ImageProviderInfo(m_size)).AsAsyncOperation();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        /// <summary>
        /// The next rendering asks the source for its pixels again.
        /// </summary>
        public void Invalidate()
        {
            m_image = null;
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return GetBitmapCoreAsync(bitmap).AsAsyncOperation();
        }

        public void Dispose()
        {
            m_source = null;
            m_image = null;
        }

        private Task LoadAsync()
        {
            return m_loading ?? (m_loading = Rendering.RunAsync(m_source.LoadAsync()));
        }

        private async Task<Bitmap> GetBitmapCoreAsync(Bitmap bitmap)
        {
            await LoadAsync().ConfigureAwait(false);
            if (m_image == null)
            {
                int width = (int)m_size.Width, height = (int)m_size.Height;
                IBuffer buffer = m_source.ProvideBuffer(m_size);
                m_source.Process(new Rect(0, 0, width, height));
                m_image = BgraImage.FromBytes(width, height, buffer.ToArray());
            }
            bitmap.WritePixels(m_image);
            return bitmap;
        }
    }

    /// <summary>
    /// Renders the provider that the group prepares for its source; the group loads once, and
    /// prepares again when the source changes.
    /// </summary>
    public sealed class EffectGroupAdapter : IDisposable
    {
        private IEffectGroup m_group;
        private IImageProvider m_source;
        private IImageProvider m_prepared;
        private Task m_loading;

        public EffectGroupAdapter(IImageProvider outer, IEffectGroup group)
        {
            m_group = group;
        }

        public IImageProvider Source
        {
            get
            {
                return m_source;
            }
            set
            {
                m_source = value;
                m_prepared = null;
            }
        }

        public IAsyncAction PreloadAsync()
        {
            return PreloadCoreAsync().AsAsyncAction();
        }

        public IAsyncOperation<ImageProviderInfo> GetInfoAsync()
        {
            return GetInfoCoreAsync().AsAsyncOperation();
        }

        public bool Lock(RenderRequest renderRequest)
        {
            return (m_prepared ?? m_source).Lock(renderRequest);
        }

        public IAsyncOperation<Bitmap> GetBitmapAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return GetBitmapCoreAsync(bitmap, outputOption).AsAsyncOperation();
        }

        public void Dispose()
        {
            m_group = null;
            m_source = null;
            m_prepared = null;
        }

        private async Task<IImageProvider> PrepareAsync()
        {
            await (m_loading ?? (m_loading = Rendering.RunAsync(m_group.LoadAsync()))).ConfigureAwait(false);
            return m_prepared ?? (m_prepared = m_group.PrepareGroup(m_source));
        }

        private async Task PreloadCoreAsync()
        {
            await (await PrepareAsync().ConfigureAwait(false)).PreloadAsync().AsTask().ConfigureAwait(false);
        }

        private async Task<ImageProviderInfo> GetInfoCoreAsync()
        {
            return await (await PrepareAsync().ConfigureAwait(false)).GetInfoAsync().AsTask().ConfigureAwait(false);
        }

        private async Task<Bitmap> GetBitmapCoreAsync(Bitmap bitmap, OutputOption outputOption)
        {
            return await (await PrepareAsync().ConfigureAwait(false)).GetBitmapAsync(bitmap, outputOption).AsTask().ConfigureAwait(false);
        }
    }
}
