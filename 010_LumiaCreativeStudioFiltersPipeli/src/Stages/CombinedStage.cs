/*
 * Wraps two stages and runs only one of them: the first when it is enabled, else the second when
 * it is enabled, else the image passes through unchanged. Toggling either child's Enabled marks
 * the wrapper dirty, and preparing an image clears the chosen child's dirty flag before delegating
 * to it.
 */
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    public class CombinedStage : FollowingStage
    {
        private readonly FollowingStage _firstStage;
        private readonly FollowingStage _secondStage;

        public CombinedStage(FollowingStage firstStage, FollowingStage secondStage, Stage parent) : base(parent)
        {
            _firstStage = firstStage;
            _secondStage = secondStage;

            _firstStage.EnabledChanged += MarkDirty;
            _secondStage.EnabledChanged += MarkDirty;
        }

        private void MarkDirty(Stage sender, bool stageEnabled)
        {
            SetDirty();
        }

        public override void Dispose()
        {
            base.Dispose();

            _firstStage.EnabledChanged -= MarkDirty;
            _secondStage.EnabledChanged -= MarkDirty;
        }

        /// <summary>
        /// Only the child that would be used is asked, and if the first is disabled the second's
        /// flag counts even when the second is disabled too.
        /// </summary>
        public override bool IsDirty()
        {
            var value = (_firstStage.Enabled) ? _firstStage.IsDirty() : _secondStage.IsDirty();
            return value || base.IsDirty();
        }

        protected internal override IImageProvider DoPrepareImageProvider(IImageProvider source)
        {
            if (_firstStage.Enabled)
            {
                // If both children are enabled, the first wins and the second is never prepared.
                _firstStage.SetNotDirty();
                return _firstStage.DoPrepareImageProvider(source);
            }

            if (_secondStage.Enabled)
            {
                _secondStage.SetNotDirty();
                return _secondStage.DoPrepareImageProvider(source);
            }

            return source;
        }

        protected internal override Task<IImageProvider> DoCreateBlueprintAsync(IImageProvider source, Size imageSize,
            CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            if (_firstStage.Enabled)
            {
                return _firstStage.DoCreateBlueprintAsync(source, imageSize, token);
            }

            if (_secondStage.Enabled)
            {
                return _secondStage.DoCreateBlueprintAsync(source, imageSize, token);
            }

            // When neither child is enabled, the source comes back as an already completed task.
            return Task.FromResult(source);
        }
    }
}
