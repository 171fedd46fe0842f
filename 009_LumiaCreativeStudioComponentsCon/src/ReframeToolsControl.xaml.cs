using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Microsoft.Phone.Controls;
using SinglePhotoViewerUserControl;
using System.Collections.Generic;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class ReframeToolsControl : RotatingControlBase
    {
        SinglePhotoViewerUserControl.SinglePhotoViewerUserControl m_spvControl;
        ReframeViewModel ReframeViewModel { get; set; }

        public ReframeToolsControl()
        {
            InitializeComponent();

            DataContext = ReframeViewModel;

            SetRotationElementsAndContainers();

            Loaded += OnLoaded;

            // Hand each orientation's storyboards to the base class, which picks them on rotation.
            ShowPortrait = ShowReframeOnPortrait;
            ShowLandscapeLeft = ShowReframeOnLandscapeLeft;
            ShowLandscapeRight = ShowReframeOnLandscapeRight;
            HidePortrait = HideReframeOnPortrait;
            HideLandscapeLeft = HideReframeOnLandscapeLeft;
            HideLandscapeRight = HideReframeOnLandscapeRight;

            // The control starts in its hidden portrait state.
            HideReframeOnPortrait.Begin();
        }

        void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Set the data context again if it was still empty at load time.
            if (DataContext == null)
                DataContext = ReframeViewModel;
        }

        public async Task ProcessReframingAsync(Action resetMaskEdits, CancellationToken cancellationToken)
        {
            // Without an active viewer there is nothing to lock and no reframe is processed.
            if (m_spvControl == null) return;
            // Viewer input is locked while the reframe is applied so the region cannot change
            // underneath it.
            m_spvControl.SetInteractionEnabled(false);
            try
            {
                await ReframeViewModel.ProcessReframingAsync(resetMaskEdits, cancellationToken);
            }
            finally
            {
                m_spvControl.SetInteractionEnabled(true);
            }
        }

        public void DeInitSpv()
        {
            if (m_spvControl != null)
            {
                // Unsubscribe before tearing down the surface so no region events reach the view
                // model afterwards.
                m_spvControl.RegionOfInterestChanged -= OnRegionOfInterestChanged;
                m_spvControl.DeInitDrawingSurface();
                m_spvControl.Grid = null;
            }
        }
        
        public void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ChangeOrientation(e.Orientation);
        }

        public override void ChangeOrientation(PageOrientation pageOrientation)
        {
            // The viewer gets the new orientation before the base class runs the matching show and
            // hide storyboards.
            if (m_spvControl != null)
                m_spvControl.SetOrientation(pageOrientation);

            base.ChangeOrientation(pageOrientation);
        }

        public void ActivateSpvModule(DrawingSurfaceBackgroundGrid drawingSurfaceBackground)
        {
            m_spvControl = new SinglePhotoViewerUserControl.SinglePhotoViewerUserControl(false);

            m_spvControl.RegionOfInterestChanged += OnRegionOfInterestChanged;
            // Start the viewer in the page's current orientation; later changes arrive through
            // ChangeOrientation.
            m_spvControl.SetOrientation(ReframeViewModel.AppPageOrientation);

            m_spvControl.IsHitTestVisible = false;
            m_spvControl.Grid = drawingSurfaceBackground;
            m_spvControl.Locale = CultureInfo.CurrentUICulture;
            m_spvControl.ContinuousRendering = true;

            // Prefer a pending, unapplied region over the photo's stored one, so reopening the
            // viewer keeps the user's unsaved reframe.
            var roi = ReframeViewModel.HasRoiChanged ? ReframeViewModel.NewRoi : ReframeViewModel.Ctx.CurrentRegionOfInterest;
            m_spvControl.SetContent(FileManager.GetPathWithJpgExtension(ReframeViewModel.Ctx.Photo.ImageName),
                ReframeViewModel.Ctx.Photo.MasterImageBuffer, roi, ReframeViewModel.Ctx.Photo.BestQualityImageSize,
                false, 0, 50334228, false, null);
        }
        
        private void OnRegionOfInterestChanged(object sender, RegionOfInterestChangedEventArgs e)
        {
            ReframeViewModel.OnRoiChanged(e.RegionOfInterest);
        }
        
        public void SetupOriginRatio()
        {
            ReframeViewModel.SetupOriginRatio();
        }
        
        public void ResetRoiChanges()
        {
            ReframeViewModel.ResetRoiChanges();
        }

        void SetRotationElementsAndContainers()
        {
            RotationElements = new List<UIElement>
            {
                ReframeBtn,
                RotateBtn
            };
            RotationContainers = new List<UIElement>
            {
                ReframeBtnOrientationWrap,
                RotateBtnOrientationWrap
            };
        }
        
        private void ReframeBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var fraction = ReframeViewModel.GetNextAspectRatio();

            // The viewer may reject a ratio; only an accepted one is stored and announced,
            // otherwise the view model steps its cycle back so its ratio matches what the viewer
            // shows.
            if (m_spvControl.SetCropAspect((float)fraction))
            {
                ReframeViewModel.AspectRatioFrac = fraction;
                ReframeViewModel.ShowAspectRatioToolTip();
            }
            else
            {
                ReframeViewModel.RevertAspectRatio();
            }
        }

        private void RotateBtn_OnClick(object sender, RoutedEventArgs e)
        {
            m_spvControl.RotateNext90();
        }
    }
}
