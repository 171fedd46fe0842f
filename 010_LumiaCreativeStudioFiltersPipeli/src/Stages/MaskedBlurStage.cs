namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System.Threading;
    using System.Threading.Tasks;
    using Annotations;
    using Lumia.Imaging;
    using Windows.Foundation;

    /// <summary>
    /// A stage that blurs its source through a <see cref="MaskedBlurEffect"/> of its current
    /// settings, or passes it through while it has no blur to make.
    /// </summary>
    internal abstract class MaskedBlurStage : FollowingStage
    {
        private MaskedBlurEffect _blur;

        protected MaskedBlurStage([NotNull] Stage parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Whether the settings make a blur.
        /// </summary>
        protected abstract bool HasBlur { get; }

        protected internal override IImageProvider DoPrepareImageProvider(IImageProvider source)
        {
            if (!HasBlur)
            {
                return source;
            }

            // The previous effect has been rendered into the cache by now, so a new one replaces it.
            Utils.SafeDisposeAndNull(ref _blur);
            return _blur = CreateBlur(source);
        }

        protected internal override Task<IImageProvider> DoCreateBlueprintAsync(IImageProvider source, Size imageSize, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (!HasBlur)
            {
                return Task.FromResult(source);
            }

            return Task.FromResult((IImageProvider)CreateBlur(source));
        }

        public override void Dispose()
        {
            base.Dispose();
            _blur.SafeDispose();
        }

        /// <summary>
        /// A blur of the current settings, which later settings do not change.
        /// </summary>
        [NotNull]
        protected abstract MaskedBlurEffect CreateBlur([NotNull] IImageProvider source);
    }
}
