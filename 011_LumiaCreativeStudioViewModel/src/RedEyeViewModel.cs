using Lumia.CreativeStudio.FiltersPipeline;
using Microsoft.Phone.Controls;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.L10n.Resx;
using Windows.Foundation;
using Color = System.Windows.Media.Color;
using Lumia.ImageViewer;
using System.Threading;
using Lumia.CreativeStudio.Model;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Wraps a RedEyeController that is built in Activate and disposed when the upload after
    /// DeactivateAsync completes; Refresh and ProcessSelectedAreaAsync need it to be active.
    /// </summary>
    public class RedEyeViewModel : ViewModelBase
    {
        private RedEyeController _controller;

        public static int MaxRedEyeSelections
        {
            get
            {
                // Fixed cap on the number of red-eye selections, exposed statically so callers can
                // read it without an instance.
                return 16;
            }
        }

        /// <summary>
        /// Activates the red eye and reads areas data within.
        /// </summary>
        public async Task Activate(ImageViewerControl imageViewer, CancellationToken token)
        {

            var redEye = new RedEyeController(FiltersPipelineController);

            await redEye.InitializeAsync(Ctx.ImageAdjust.RedEyesEffect.SelectedAreas, imageViewer, token);

            // The field is assigned only after initialization finishes, so a cancelled or failed
            // InitializeAsync leaves the previous controller in place.
            _controller = redEye;
        }

        /// <summary>
        /// Deactivates the red eye and applies the selected areas.
        /// </summary>
        public async Task DeactivateAsync()
        {
            var tcs = new TaskCompletionSource<bool>();

            // The handler closes the viewer overlay and disposes the controller only once the
            // pipeline reports the upload as ready, so the controller is never torn down while the
            // image is still being applied.
            EventHandler<ImageUploadEventArgs> CbImageUploadIsReady = (sender, args) =>
            {
                RedEyeController.Close(args.ImageViewer);

                FiltersPipeline.Utils.SafeDisposeAndNull(ref _controller);
                // TrySetResult tolerates the callback firing more than once.
                tcs.TrySetResult(true);
            };

            // Subscribing before SetRedEye means an upload that completes immediately cannot be
            // missed.
            FiltersPipelineFactory.ImageUploader.ImageUploadIsReadyCallback += CbImageUploadIsReady;

            FiltersPipelineController.SetRedEye(Ctx.ImageAdjust.RedEyesEffect.SelectedAreas);

            // This waits with no timeout; if the ready callback never fires, this task never
            // completes.
            await tcs.Task;

            // Unsubscribing afterwards keeps later uploads from closing a viewer or disposing a
            // controller again.
            FiltersPipelineFactory.ImageUploader.ImageUploadIsReadyCallback -= CbImageUploadIsReady;
        }

        /// <summary>
        /// Refreshes the red eye selection (circles) display.
        /// </summary>
        public void Refresh()
        {
            _controller.Refresh();
        }

        /// <summary>
        /// Processes the corresponding area of the tap on the preview bitmap.
        /// </summary>
        /// <param name="bitmapTapPosition">Bitmap tap position in the coordinates of the original bitmap.</param>
        public async Task ProcessSelectedAreaAsync(Point bitmapTapPosition)
        {
            if (await _controller.ProcessSelectedArea(bitmapTapPosition))
            {
                // Stored areas are synced from the controller only when the tap actually added a
                // region.
                Ctx.ImageAdjust.RedEyesEffect.UpdateAreas(_controller.GetSelectedAreas());
                
                Refresh();
            }
            else
            {
                // Red-eye was not detected starting at the touched position, and hence no region was highlighted and added.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke( () => ShowHintText(AppResources.NLNokiaCreativeStudioRedEyeNotFoundHintText));
            }
        }
    }
}
