namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Annotations;
    using NotNullAttribute = Annotations.NotNullAttribute;
    using ImagingSDK.Extensions.Native;
    using Lumia.Imaging;
    using Windows.Foundation;

    /// <summary>
    /// Holds one clarity effect for preview, reused across rebuilds, and a separate blueprint
    /// effect for full-size output.
    /// </summary>
    [SuppressMessage("TodoComment", "CR009:TodoCommentMessage")]
    internal sealed class ClarityStage : FollowingStage
    {
        // ReSharper disable once InconsistentNaming
        private const double ClarityScalingFactor = 0.8;
        private ClarityEffect _clarityEffect;
        private ClarityEffect _clarityEffectBlueprint;
        private double _clarityLevel;
        private bool _changeSource;

        /// <summary>
        /// Creates a new instance of the <see cref="ClarityStage"/> class.
        /// </summary>
        /// <param name="parent">The parent stage.</param>
        public ClarityStage([NotNull] Stage parent)
            : base(parent)
        {
        }

        protected override void PrePrepareImageProvider()
        {
            // Recorded before the base call so GetOrCreateClarity knows whether the parent
            // produced a new image that must be re-attached and pre-blurred.
            _changeSource = ParentStage().IsDirty();
            base.PrePrepareImageProvider();
        }

        /// <summary>
        /// Sets the clarity level.
        /// </summary>
        /// <param name="clarity">clarity level</param>
        public void SetClarityLevel(double clarity)
        {
            if (_clarityLevel != clarity)
            {
                _clarityLevel = clarity;
                SetDirty();
            }
        }

        protected internal override IImageProvider DoPrepareImageProvider(IImageProvider source)
        {
            // A level of exactly zero skips the effect and passes the parent image through
            // unchanged.
            if (!(_clarityLevel == 0))
            {
                ClarityEffect clarityEffect = GetOrCreateClarity(source);
                // The level is reapplied on every prepare because the cached effect may have been
                // built with an older level.
                clarityEffect.Level = ClarityAdjustLevel(_clarityLevel);
                return clarityEffect;
            }

            return source;
        }

        protected internal override async Task<IImageProvider> DoCreateBlueprintAsync(IImageProvider source, Size imageSize, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (!(_clarityLevel == 0))
            {
                // The source is cached so the pre-blur and the later render read the parent's
                // output from the cache.
                CachingEffect cachedSource = new CachingEffect(source);
                _clarityEffectBlueprint = CreateClarity(cachedSource);
                // Pre-blur runs before the blueprint is returned, and cancellation through the
                // token stops it.
                await _clarityEffectBlueprint.PreblurSourceAsync().AsTask(token).ConfigureAwait(false);
                return _clarityEffectBlueprint;
            }

            return source;
        }

        [NotNull]
        private ClarityEffect GetOrCreateClarity([NotNull] IImageProvider source)
        {
            if (_clarityEffect == null)
            {
                _clarityEffect = CreateClarity(source);
                // Blocks until the pre-blur finishes, so the first prepare waits on it.
                _clarityEffect.PreblurSourceAsync().AsTask().Wait();
            }
            else if (_changeSource)
            {
                _clarityEffect.Source = source;
                _clarityEffect.PreblurSourceAsync().AsTask().Wait();
            }
            
            return _clarityEffect;
        }

        [NotNull]
        private ClarityEffect CreateClarity([NotNull] IImageProvider source)
        {
            return new ClarityEffect(source) { Level = ClarityAdjustLevel(_clarityLevel) };
        }

        private static double ClarityAdjustLevel(double clarityLevel)
        {
            // Every level is scaled down by 0.8, so a level of 1.0 reaches the effect as 0.8.
            return clarityLevel * ClarityScalingFactor;
        }
    }
}
