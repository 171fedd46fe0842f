namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Windows.Foundation;
    using Windows.Storage.Streams;
    using Annotations;
    using Lumia.Imaging;

    /// <summary>
    /// This class is used as the base class to first stages in stage chain.
    /// </summary>
    public abstract class InitialStage : Stage
    {
        /// <summary>All initial stages [at least in current implementation] must be enabled.
        /// If this is tried to be set, InvalidOperationException is thrown.</summary>
        /// <exception cref="System.InvalidOperationException">Thrown, if trying to disable this stage.</exception>
        public override bool Enabled
        {
            // Always true, because the chain has no image without its first stage.
            get
            {
                return true;
            }

            set
            {
                // Any assignment throws, including assigning true.
                throw new InvalidOperationException("InitialStage can't be disabled");
            }
        }

        /// <see cref="Stage.CreateBlueprintAsync"/>
        public override Task<IImageProvider> CreateBlueprintAsync(IImageProvider source, Size imageSize, CancellationToken token)
        {
            // The first stage adds nothing to a blueprint, so the incoming source is passed on
            // unchanged.
            return Task.FromResult(source);
        }
    }
}
