using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.ImageViewer;
using Lumia.ImageViewer.Native;
using Windows.Foundation;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    public class RedEyeController : IDisposable
    {
        /// <summary>
        /// Side length of a selection rectangle, relative to the image size.
        /// A selection is centered on the tapped point and kept inside the image.
        /// </summary>
        private const double SelectionRectangleSideLenght = 0.075;
        public const int MaxRedEyeSelections = 16;
        private readonly FiltersPipelineController _filtersPipelineController;
        private Bitmap _outputBitmap;
        private Bitmap _originalBitmap;
        private List<Rect> _selectedAreas;
        private ImageViewerControl _imageViewer;
        
        public RedEyeController(FiltersPipelineController pipelineController)
        {
            _filtersPipelineController = pipelineController;
        }
        
        public async Task InitializeAsync(
            [NotNull] List<Rect> selectedAreas,
            [NotNull] ImageViewerControl imageViewer,
            CancellationToken token)
        {
            // Bitmaps from an earlier initialization are released before new ones are fetched.
            DisposableExtensions.SafeDispose(_originalBitmap);
            DisposableExtensions.SafeDispose(_outputBitmap);
            _originalBitmap = await _filtersPipelineController.GetRedEyeBaseProviderBitmap();
            // The output has the pipeline's output size and is overwritten by every detection run.
            _outputBitmap = new Bitmap(_filtersPipelineController.OutputSize, ColorMode.Bgra8888);

            await DetectAndRemoveRedEyes(_originalBitmap, _outputBitmap, selectedAreas);
            // Cancellation is checked only after rendering. When it fires, the fields below are
            // never assigned, and the previous selections and viewer stay in place.
            token.ThrowIfCancellationRequested();

            _selectedAreas = selectedAreas;
            _imageViewer = imageViewer;

            Refresh();
        }

        public void Dispose()
        {
            Utils.SafeDisposeAndNull(ref _outputBitmap);
            Utils.SafeDisposeAndNull(ref _originalBitmap);
            _imageViewer = null;
        }

        /// <summary>
        /// Get all selected areas.
        /// Return list copy so that it can't be modified.
        /// </summary>
        /// <returns>List of all selected areas.</returns>
        public List<Rect> GetSelectedAreas()
        {
            // This returns a copy, so callers can change it without touching the controller's
            // selections.
            return _selectedAreas.GetRange(0, _selectedAreas.Count);
        }
        
        /// <summary>
        /// Create selection, if area isn't already selected.
        /// </summary>
        /// <param name="tapPoint">Area center point at which new selection is created</param>
        /// <returns>True if red eye detection finished</returns>
        public async Task<bool> ProcessSelectedArea(Point tapPoint)
        {
            // Check if clicked are hit previous selections. If hit then remove the old selection
            if (UnselectArea(tapPoint, _selectedAreas))
            {
                await DetectAndRemoveRedEyes(_originalBitmap, _outputBitmap, _selectedAreas);
            }
            else
            {
                Rect selectedArea = SelectArea(tapPoint, _selectedAreas);
                bool isSuccessful = await DetectAndRemoveRedEyes(_originalBitmap, _outputBitmap, _selectedAreas);
                
                if (!isSuccessful)
                {
                    // A selection whose detection failed is dropped again, so only selections with
                    // detected eyes are kept or saved.
                    _selectedAreas.Remove(selectedArea);
                    return false;
                }
            }
            return true;
        }
        
        public void Refresh()
        {
            // The viewer calls run on its rendering thread. The corrected image is shown on the
            // background layer and hides the foreground.
            _imageViewer.DoInRenderingThreadAsync(iv =>
                                                  {
                                                      iv.SetBitmapNow(_outputBitmap, Layer.Background);
                                                      iv.ShowNow(Layer.Background);
                                                      iv.HideNow(Layer.Foreground);
                                                  });
        }
        
        /// <summary>
        /// This restores the foreground layer and hides the red-eye output. It needs no controller
        /// instance.
        /// </summary>
        public static void Close([NotNull] ImageViewerControl imageViewer)
        {
            imageViewer.ShowNow(Layer.Foreground);
            imageViewer.HideNow(Layer.Background);
        }
        
        private static async Task<bool> DetectAndRemoveRedEyes(
            Bitmap originalBitmap,
            Bitmap bitmap,
            IReadOnlyList<Rect> selectedAreas)
        {
            RedEyeRemovalFilter redEyeRemovalFilter = new RedEyeRemovalFilter(selectedAreas, RedEyeRemovalMode.Pale);
            using (FilterEffect filterEffect = new FilterEffect(new BitmapImageSource(originalBitmap)) { Filters = new IFilter[] { redEyeRemovalFilter } })
            using (BitmapRenderer renderer = new BitmapRenderer(filterEffect, bitmap))
                await renderer.RenderAsync();
            
            // Success means at least one eye was found and every selection area yielded a detected
            // eye. One empty area among several counts as a failure.
            return redEyeRemovalFilter.DetectedEyes.Count > 0 && redEyeRemovalFilter.DetectedEyes.Count == redEyeRemovalFilter.EyeAreas.Count;
        }
        
        private static Rect CreateSelectedArea(Point position)
        {
            // The box is centred on the tap and clamped to [0, 1 - side]. A tap at X 0.02 gives
            // 0.02 - 0.0375 = -0.0175, clamped to 0. A tap at 0.99 gives 0.9525, clamped to 0.925.
            double x = Math.Min(Math.Max(position.X - (0.5 * SelectionRectangleSideLenght), 0), 1 - SelectionRectangleSideLenght);
            double y = Math.Min(Math.Max(position.Y - (0.5 * SelectionRectangleSideLenght), 0), 1 - SelectionRectangleSideLenght);
            return new Rect(x, y, SelectionRectangleSideLenght, SelectionRectangleSideLenght);
        }
        
        private static bool UnselectArea(Point tapPoint, List<Rect> selectedAreas)
        {
            // Every selection containing the point is removed, so a tap inside overlapping boxes
            // clears all of them at once. Edges count as inside.
            return selectedAreas.RemoveAll(point => IsSelectionInBounds(tapPoint, point.X, point.Y, point.Width)) != 0;
        }
        
        private static Rect SelectArea(Point tapPoint, ICollection<Rect> selectedAreas)
        {
            // The 17th selection throws, and the exception passes out of ProcessSelectedArea
            // without any detection being run.
            if (selectedAreas.Count >= MaxRedEyeSelections)
            {
                throw new InvalidOperationException("Too many selections");
            }
            
            selectedAreas.Add(CreateSelectedArea(tapPoint));
            return selectedAreas.Last();
        }

        private static bool IsSelectionInBounds(Point coordinate, double x, double y, double width)
        {
            // The width is used for both axes because selections are always square.
            return coordinate.X >= x && coordinate.X <= x + width && coordinate.Y >= y && coordinate.Y <= y + width;
        }
    }
}
