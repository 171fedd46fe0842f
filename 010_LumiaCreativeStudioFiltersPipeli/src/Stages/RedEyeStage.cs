/*
 * Applies red-eye removal to a list of selected rectangles, and with no rectangles the image
 * passes through unchanged. The preview path reuses one owned FilterEffect, while the blueprint
 * path builds a new effect on each call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    internal sealed class RedEyeStage : FollowingStage
    {
        private readonly FilterEffect _redEyeEffect;
        private readonly List<Rect> _selectedAreas = new List<Rect>();

        public RedEyeStage(Stage parent) : base(parent)
        {
            _redEyeEffect = new FilterEffect();
        }

        /// <summary>
        /// Copies the areas into the stage's own list and marks the stage dirty only when the
        /// sequence differs, so passing an equal list does nothing; a null list makes SequenceEqual
        /// throw ArgumentNullException.
        /// </summary>
        public void SetRedEye(List<Rect> selectedAreas)
        {
            if (!_selectedAreas.SequenceEqual(selectedAreas))
            {
                _selectedAreas.Clear();
                _selectedAreas.AddRange(selectedAreas);

                SetDirty();
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            _redEyeEffect.Dispose();
        }

        protected internal override IImageProvider DoPrepareImageProvider(IImageProvider source)
        {
            if (_selectedAreas.Any())
            {
                // Source and filter are replaced on every call, so the shared effect always
                // reflects the latest input and areas.
                _redEyeEffect.Source = source;
                _redEyeEffect.Filters = new IFilter[] { ImageProcessing.CreateRedEyeRemovalFilter(_selectedAreas) };
                return _redEyeEffect;
            }

            return source;
        }

        protected internal override Task<IImageProvider> DoCreateBlueprintAsync(IImageProvider source, Size imageSize,
            CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            if (_selectedAreas.Any())
            {
                var effect = new FilterEffect(source)
                {
                    Filters = new IFilter[] { ImageProcessing.CreateRedEyeRemovalFilter(_selectedAreas) }
                };

                return Task.FromResult<IImageProvider>(effect);
            }

            return Task.FromResult(source);
        }
    }
}
