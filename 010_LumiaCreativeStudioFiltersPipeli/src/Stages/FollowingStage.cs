namespace Lumia.CreativeStudio.FiltersPipeline.Stages
{
    using System.Threading;
    using System.Threading.Tasks;
    using Annotations;
    using Lumia.Imaging;
    using Windows.Foundation;

    /// <summary>
    /// A stage after the first: it works on its parent's image, and passes it on unchanged while
    /// disabled.
    /// </summary>
    public abstract class FollowingStage : Stage
    {
        private bool _enabled = true;

        protected FollowingStage([NotNull] Stage parent)
            : base(parent)
        {
        }

        public event System.Action<Stage, bool> EnabledChanged;

        public override bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    SetDirty();
                    EnabledChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// The stage's work on a full-size source, for the full-size picture.
        /// </summary>
        [NotNull]
        protected internal abstract Task<IImageProvider> DoCreateBlueprintAsync([NotNull] IImageProvider source, Size imageSize, CancellationToken token);

        public override async Task<IImageProvider> CreateBlueprintAsync(IImageProvider source, Size imageSize, CancellationToken token)
        {
            var parentResult = await ParentStage().CreateBlueprintAsync(source, imageSize, token).ConfigureAwait(false);
            return Enabled ? await DoCreateBlueprintAsync(parentResult, imageSize, token).ConfigureAwait(false) : parentResult;
        }
    }
}
