/*
 * Stages are chained to an optional parent stage, and each stage turns its parent's image provider
 * into its own. Prepare first runs PrePrepareImageProvider up the chain, then PrepareImageProvider
 * recursively asks each parent for its provider and wraps it with DoPrepareImageProvider. A
 * disabled stage passes its parent's provider through unchanged. With BitmapCache on, a stage
 * renders its result once into a Bgra8888 bitmap and reuses it until it or any ancestor becomes
 * dirty. The dirty flag starts set and is cleared after each preparation.
 */
namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using Imaging;
    using Annotations;
    using Windows.Foundation;

    [DebuggerDisplay("Enabled = {Enabled}, _dirty = {_dirty}, IsDirty = {IsDirty()}")]
    public abstract class Stage : IDisposable
    {
        [CanBeNull]
        private readonly Stage _parent;

        [CanBeNull]
        private Bitmap _cachedBitmap;

        [CanBeNull]
        private BitmapImageSource _cachedBitmapProvider;

        private bool _dirty;

        public abstract bool Enabled { get; set; }

        [NotNull]
        protected abstract internal IImageProvider DoPrepareImageProvider([CanBeNull] IImageProvider source);
        
        [NotNull]
        public abstract Task<IImageProvider> CreateBlueprintAsync([NotNull] IImageProvider source, Size imageSize, CancellationToken token);

        public bool BitmapCache { get; set; }

        public Size BitmapCacheSize { get; set; }


        public bool Disabled { get { return !Enabled; } }

        protected Stage()
        {
            Initialize();
        }

        protected Stage([NotNull] Stage parent)
        {
            _parent = parent;
            Initialize();
        }

        private void Initialize()
        {
            BitmapCacheSize = Size.Empty;

            SetDirty();
        }

        [CanBeNull]
        public virtual Stage ParentStage()
        {
            return _parent;
        }

        [CanBeNull]
        public Bitmap GetCachedBitmap()
        {
            return _cachedBitmap;
        }

        protected void SetDirty()
        {
            _dirty = true;
        }

        protected internal void SetNotDirty()
        {
            _dirty = false;
        }

        public virtual bool IsDirty()
        {
            var parentStage = ParentStage();
            var parentIsDirty = parentStage != null && parentStage.IsDirty();
            // A stage's own flag counts only while it is enabled, but a dirty ancestor always
            // counts, checked recursively up to the root.
            var doesHasToBeRecalculated = _dirty && Enabled;
            return doesHasToBeRecalculated || parentIsDirty;
        }

        public IImageProvider Prepare()
        {
            PrePrepareImageProvider();
            return PrepareImageProvider();
        }

        [NotNull]
        protected IImageProvider PrepareImageProvider()
        {
            var parentStage = ParentStage();
            // A disabled stage adds nothing and its own dirty flag is left set; the root has no
            // source to pass through, so it must stay enabled.
            if (Disabled)
            {
                if (parentStage == null)
                    throw new Exception("Stage without parent can't be disabled");
                
                return parentStage.PrepareImageProvider();
            }
            
            IImageProvider result;
            if (BitmapCache)
                result = GetImageProviderFromCache();
            else
            {
                var source = GetSourceImageProvider();
                result = DoPrepareImageProvider(source);
            }

            // This is cleared only after the parent chain has been prepared, so a later IsDirty
            // reports only changes made since this preparation.
            SetNotDirty();
            return result;
        }


        [NotNull]
        private IImageProvider GetImageProviderFromCache()
        {
            // IsDirty must be checked before GetSourceImageProvider, because preparing the parent
            // clears its flag and would hide that the cache is stale.
            if (IsDirty() || _cachedBitmapProvider == null)
            {
                var source = GetSourceImageProvider();
                UpdateCachedBitmap(source);
            }
            return _cachedBitmapProvider;
        }

        [CanBeNull]
        private IImageProvider GetSourceImageProvider()
        {
            var parentStage = ParentStage();
            if (parentStage != null)
                return parentStage.PrepareImageProvider();
            
            return null;
        }

        private void UpdateCachedBitmap([CanBeNull] IImageProvider source)
        {
            var calculateImageProvider = DoPrepareImageProvider(source);

            // The bitmap is allocated once, so its size stays fixed for all later renders, even if
            // the source size changes.
            if (_cachedBitmap == null)
            {
                var bitmapSize = CalculateBitmapCacheSize(calculateImageProvider);
                _cachedBitmap = new Bitmap(bitmapSize, ColorMode.Bgra8888);
                _cachedBitmapProvider = new BitmapImageSource(_cachedBitmap);
            }

            // The render is waited on synchronously, so Prepare blocks the caller until the cache
            // bitmap is filled.
            using (var renderer = new BitmapRenderer(calculateImageProvider) { Bitmap = _cachedBitmap })
                renderer.RenderAsync().AsTask().Wait();
        }
        
        private Size CalculateBitmapCacheSize([NotNull] IImageProvider imageProvider)
        {
            // Size.Empty, the default set in Initialize, means the provider's own image size is
            // used; reading it blocks on GetInfoAsync.
            if (!BitmapCacheSize.IsEmpty)
                return BitmapCacheSize;

            return imageProvider.GetInfoAsync().AsTask().Result.ImageSize;
        }
        
        /// <summary>
        /// The base version only recurses to the parent, so an override that calls base reaches
        /// every ancestor up to the root.
        /// </summary>
        protected virtual void PrePrepareImageProvider()
        {
            var parentStage = ParentStage();
            if (parentStage != null)
                parentStage.PrePrepareImageProvider();
        }

        /// <summary>
        /// Only this stage's cache is released; the parent stage is not disposed here.
        /// </summary>
        public virtual void Dispose()
        {
            Utils.SafeDisposeAndNull(ref _cachedBitmap);
            Utils.SafeDisposeAndNull(ref _cachedBitmapProvider);
        }
    }
}
