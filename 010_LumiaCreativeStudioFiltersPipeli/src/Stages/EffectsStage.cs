/*
 * Applies one selectable photo effect as a pipeline stage that follows a parent stage. SetEffect
 * stores the chosen effect type, and both DoPrepareImageProvider and DoCreateBlueprintAsync pass
 * it to CreateEffectFilterAsync, which maps it to an effect class applied through an
 * EffectsManager. Preparation reuses the stage's own manager with NewOrExistingInstance and
 * derives the render size from the configured output size or the image metadata. Blueprint
 * creation instead uses a fresh, short-lived manager with NewInstance and the image size it is
 * given.
 */
namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Effects;
    using Lumia.Imaging;
    using Lumia.Metadata;
    using Lumia.Metadata.Interface;
    using Windows.Foundation;

    [SuppressMessage("TodoComment", "CR009:TodoCommentMessage")]
    internal sealed class EffectsStage : FollowingStage
    {
        /// <summary>
        /// Holds the enum's default value until SetEffect assigns another one.
        /// </summary>
        private EffectType _effectsType;

        private readonly EffectsManager _effectsManager;
        private readonly Size _outputSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="EffectsStage"/> class.
        /// </summary>
        public EffectsStage(Stage parent, Size outputSize)
            : base(parent)
        {
            // Owned by this stage, reused by every preparation call and released in Dispose.
            _effectsManager = new EffectsManager();
            _outputSize = outputSize;
        }

        /// <summary>
        /// Sets the effect.
        /// </summary>
        /// <param name="effect">effect type.</param>
        public void SetEffect(EffectType effect)
        {
            // Only a real change calls SetDirty, so setting the same effect again has no effect.
            if (effect != _effectsType)
            {
                _effectsType = effect;
                SetDirty();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _effectsManager.Dispose();
        }

        protected internal override IImageProvider DoPrepareImageProvider(IImageProvider source)
        {
            Task<IImageProvider> effectImageProviderAsync = GetEffectImageProviderAsync(CreationPolicy.NewOrExistingInstance, source);
            // Blocks until the provider is ready, because this override returns synchronously.
            return effectImageProviderAsync.Result;
        }

        protected internal override async Task<IImageProvider> DoCreateBlueprintAsync(IImageProvider source, Size imageSize, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // A separate manager keeps blueprint creation apart from the stage's shared one; the
            // using block disposes it only after the awaited filter finishes.
            using (var effectsManager = new EffectsManager())
            {
                return await CreateEffectFilterAsync(CreationPolicy.NewInstance, source, imageSize, imageSize, _effectsType, effectsManager);
            }
        }

        private Task<IImageProvider> GetEffectImageProviderAsync(CreationPolicy creationPolicy, IImageProvider source)
        {
            IImageMetadata imageMetadata = MetadataService.GetMetadata();
            // The cast truncates, so any side under 1, such as an output of 0x720, falls back to
            // the metadata image size, while 1280x720 gives a minimum of 720 and keeps the output
            // size.
            Size renderSize = (int)Math.Min(_outputSize.Width, _outputSize.Height) <= 0 ? imageMetadata.ImageSize : _outputSize;
            return CreateEffectFilterAsync(creationPolicy, source, imageMetadata.ImageSize, renderSize, _effectsType, _effectsManager);
        }

        private static Task<IImageProvider> CreateEffectFilterAsync(CreationPolicy creationPolicy, IImageProvider imageProvider, Size imageSize, Size renderSize, EffectType effectsType, EffectsManager effectsManager)
        {
            switch (effectsType)
            {
                case EffectType.NoEffect:
                    // No filter is applied; the source provider comes back as an already completed
                    // task.
                    return Task.FromResult(imageProvider);
                case EffectType.BlackAndWhiteEffect:
                    return effectsManager.ApplyEffectAsync<BwLoEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.IndoorEffect:
                    return effectsManager.ApplyEffectAsync<IndoorEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.RetrotoneEffect:
                    return effectsManager.ApplyEffectAsync<RetrotoneEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.SunsetEffect:
                    return effectsManager.ApplyEffectAsync<SunsetEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.VividEffect:
                    return effectsManager.ApplyEffectAsync<VividEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.WarmCaressEffect:
                    return effectsManager.ApplyEffectAsync<LoSatWarmEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.RetroCoolEffect:
                    return effectsManager.ApplyEffectAsync<CrossProcessColdEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.BlackWhiteStrongEffect:
                    return effectsManager.ApplyEffectAsync<BwHiEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.BlackWhiteAntiqueEffect:
                    return effectsManager.ApplyEffectAsync<BwCopperEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.NightlifeEffect:
                    return effectsManager.ApplyEffectAsync<NeonEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.OpalEffect:
                    return effectsManager.ApplyEffectAsync<OpalEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.SeashellEffect:
                    return effectsManager.ApplyEffectAsync<SeaShellEffect>(creationPolicy, imageProvider, imageSize, renderSize);
            }

            // Reached for any enum value without a case; since this method is not async, the
            // exception is thrown at the call rather than stored in a task.
            throw new NotImplementedException("Effect is not implemented");
        }
    }
}
