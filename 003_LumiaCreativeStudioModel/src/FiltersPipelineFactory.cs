using System.Threading.Tasks;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.ImageViewer;

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Holds a single process-wide pipeline controller and uploader. Create and ReleaseAsync must
    /// be called in strict pairs.
    /// </summary>
    public class FiltersPipelineFactory
    {
        private static FiltersPipelineController _current;
        public static FiltersPipelineController Current
        {
            get { return _current; }
        }

        private static SynchroniousImageUploader _uploader;
        public static SynchroniousImageUploader ImageUploader
        {
            get { return _uploader; }
        }

        /// <summary>
        /// Calling Create twice without releasing in between throws, so the previous pipeline is
        /// never silently replaced.
        /// </summary>
        public static void Create(ImageViewerControl imageViewer)
        {
            if (_current == null)
            {
                _current = new FiltersPipelineController();
                _uploader = new SynchroniousImageUploader(imageViewer, _current);
            }
            else
            {
                throw new System.Exception("FiltersPipeline was not released before create.");
            }
        }

        /// <summary>
        /// Waits for pending rendering to finish before disposing. The uploader is disposed before
        /// the controller it uses. Calling this when nothing exists is allowed.
        /// </summary>
        public static async Task ReleaseAsync()
        {
            if (_current != null)
            {
                await _current.CompleteRenderingAsync();
            }
            FiltersPipeline.Utils.SafeDisposeAndNull(ref _uploader);
            FiltersPipeline.Utils.SafeDisposeAndNull(ref _current);
        }
    }
}
