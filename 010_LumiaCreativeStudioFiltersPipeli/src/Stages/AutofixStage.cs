namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;
    using Lumia.Imaging;
    using Lumia.Imaging.Adjustments;
    using Windows.Foundation;
    using Windows.UI;

    /// <summary>
    /// Applies auto-enhance with cloudy white balance when autofix is on, and otherwise passes its
    /// input through.
    /// </summary>
    [SuppressMessage("TodoComment", "CR009:TodoCommentMessage")]
    internal sealed class AutofixStage : FollowingStage
    {
        private FilterEffect _autofixEffect;

        private bool _autofix;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutofixStage"/> class.
        /// </summary>
        /// <param name="parent">parent stage.</param>
        /// <exception cref="System.ArgumentNullException">Thrown if parent is null.</exception>
        public AutofixStage(Stage parent)
            : base(parent)
        {
            // The base constructor has already run with the value when this check throws.
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }
        }

        protected internal override IImageProvider DoPrepareImageProvider(IImageProvider source)
        {
            if (_autofix)
            {
                // Built once and then reused; later prepares point it at the source they are given.
                if (_autofixEffect == null)
                {
                    _autofixEffect = CreateAutofixEffect(source);
                }
                else
                {
                    _autofixEffect.Source = source;
                }

                return _autofixEffect;
            }

            return source;
        }

        protected internal override Task<IImageProvider> DoCreateBlueprintAsync(IImageProvider source, Size imageSize, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (_autofix)
            {
                // The blueprint builds its own effect on the given source, so full-size output
                // never shares the preview instance.
                return Task.FromResult((IImageProvider)CreateAutofixEffect(source));
            }

            return Task.FromResult(source);
        }

        /// <summary>
        /// Sets the value for autofix.
        /// </summary>
        /// <param name="autofix">autofix setting</param>
        public void SetAutofix(bool autofix)
        {
            // Only a real change marks the stage dirty, so setting the same value does not force a
            // rebuild.
            if (_autofix != autofix)
            {
                _autofix = autofix;
                SetDirty();
            }
        }

        private static FilterEffect CreateAutofixEffect(IImageProvider parentImageProvider)
        {
            FilterEffect effect = new FilterEffect(parentImageProvider);
            // The filter is built with white as its colour argument and cloudy white balance, the
            // same for preview and blueprint.
            AutoEnhanceFilter autoEnhanceFilter = new AutoEnhanceFilter(true, true, Color.FromArgb(255, 255, 255, 255)) { WhiteBalanceMode = WhiteBalanceMode.Cloudy };
            effect.Filters = new[] { autoEnhanceFilter };
            return effect;
        }
    }
}
