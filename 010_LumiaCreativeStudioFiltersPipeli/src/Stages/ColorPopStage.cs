namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Annotations;
    using NotNullAttribute = Annotations.NotNullAttribute;
    using Effects;
    using Lumia.Imaging;
    using Windows.Foundation;

    /// <summary>
    /// Applies colour pop only where a segmentation mask has been set; with no mask the stage
    /// passes its input through.
    /// </summary>
    [SuppressMessage("TodoComment", "CR009:TodoCommentMessage")]
    internal class ColorPopStage : FollowingStage
    {
        private ColorpopEffect _colorPopEffect;
        private Bitmap _segmentationMask;

        /// <summary>Initializes a new instance of the <see cref="ColorPopStage"/> class.</summary>
        /// <param name="parent">parent stage.</param>
        public ColorPopStage([NotNull] Stage parent)
            :base(parent)
        {
        }

        protected internal override Task<IImageProvider> DoCreateBlueprintAsync(IImageProvider source, Size imageSize, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (_segmentationMask != null)
            {
                // The blueprint always gets a new effect, so the preview effect is never shared
                // with full-size output.
                return Task.FromResult((IImageProvider)CreateColorPopEffect(source, _segmentationMask));
            }
            return Task.FromResult(source);
        }

        protected internal override IImageProvider DoPrepareImageProvider(IImageProvider source)
        {
            if (_segmentationMask != null)
            {
                return GetOrCreateColorPopEffect(source);
            }

            return source;
        }

        private IImageProvider GetOrCreateColorPopEffect([NotNull] IImageProvider source)
        {
            if (_colorPopEffect == null)
            {
                _colorPopEffect = CreateColorPopEffect(source, _segmentationMask);
            }
            else
            {
                // A reused effect gets both the current source and a new mask source, because
                // either may have changed since the last prepare.
                _colorPopEffect.Source = source;
                _colorPopEffect.MaskSource = new BitmapImageSource(_segmentationMask);
            }

            return _colorPopEffect;
        }

        private static ColorpopEffect CreateColorPopEffect([NotNull] IImageProvider source, [NotNull] Bitmap segmentationMask)
        {
            return new ColorpopEffect(source) { MaskSource = new BitmapImageSource(segmentationMask) };
        }

        public void SetMask(Bitmap mask)
        {
            // Compares by reference, so passing the same bitmap object again does not mark the
            // stage dirty.
            if (mask != _segmentationMask)
            {
                _segmentationMask = mask;
                SetDirty();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _colorPopEffect.SafeDispose();
        }
    }
}
