using System;
using System.Threading;
using System.Threading.Tasks;
using Lumia.CreativeStudio.FiltersPipeline;
using Windows.Foundation;

namespace Lumia.CreativeStudio.ViewModel
{
    public class ReframeViewModel : ViewModelBase
    {

        AspectRatio _aspectRatioEnum;

        public double AspectRatioFrac { get; set; }

        SinglePhotoViewerUserControl.RegionOfInterest _newRoi;

        bool _isOriginalAspectRatioEnabled;

        public bool HasRoiChanged
        {
            // This is false when no new region was reported, and also when the new region is
            // nearly equal to the current one, which keeps tiny drags from triggering a reframe.
            get { return (_newRoi != null) && !Ctx.CurrentRegionOfInterest.AlmostEquals(_newRoi); }
        }

        public SinglePhotoViewerUserControl.RegionOfInterest NewRoi
        {
            get { return _newRoi; }
        }

        public void OnRoiChanged(SinglePhotoViewerUserControl.RegionOfInterest regionOfInterest)
        {
            _newRoi = regionOfInterest;
        }

        public void ShowAspectRatioToolTip()
        {
            ShowToolName(AspectRatioHelper.GetAspectRatioToolTip(_aspectRatioEnum));
        }

        public double GetNextAspectRatio()
        {
            // Steps through the enum order. The custom (original) ratio is skipped when the photo's
            // own ratio is a standard one, and when it is enabled the cycle wraps after it instead,
            // both falling back to the first ratio.
            _aspectRatioEnum = (AspectRatio)((int)_aspectRatioEnum + 1);

            if ((_aspectRatioEnum == AspectRatio.AspectRatioCustom && !_isOriginalAspectRatioEnabled) ||
                        (_aspectRatioEnum == AspectRatio.AspectRatioCustom + 1 && _isOriginalAspectRatioEnabled))
            {
                _aspectRatioEnum = AspectRatio.AspectRatio16x9;
            }

            return AspectRatioHelper.GetAspectRatioDependingOnOrientation(_aspectRatioEnum, Ctx.Photo.MasterOrientation, Ctx.Photo.MasterImageSize);
        }

        public void RevertAspectRatio()
        {
            // This only undoes one GetNextAspectRatio step and does not repeat its skip or wrap
            // logic.
            _aspectRatioEnum = (AspectRatio)((int)_aspectRatioEnum - 1);
        }

        public void SetupOriginRatio()
        {
            AspectRatioFrac = AspectRatioHelper.GetAspectRatioNum(Ctx.Photo.ImageSize);
            _aspectRatioEnum = AspectRatioHelper.GetAspectRatio(Ctx.Photo.ImageSize);
            
            if (_aspectRatioEnum == AspectRatio.AspectRatioCustom)
            {
                _isOriginalAspectRatioEnabled = true;
            }
        }

        /// <summary>
        /// Analyzes the state and does the reframing if the region of interest has changed.
        /// </summary>
        /// <param name="resetMaskEdits">An action to perform after the reframing has been done.</param>
        public async Task ProcessReframingAsync(Action resetMaskEdits, CancellationToken cancellationToken)
        {
            if (HasRoiChanged)
            {
                await Ctx.DoReframingAsync(_newRoi, cancellationToken);
                
                // The reset happens only after reframing succeeds, so a cancelled reframe keeps
                // the pending region.
                ResetRoiChanges();

                resetMaskEdits();
            }
        }

        public void ResetRoiChanges()
        {
            _newRoi = null;
        }
    }
}
