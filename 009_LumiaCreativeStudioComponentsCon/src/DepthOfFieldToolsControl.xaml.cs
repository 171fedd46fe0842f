using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.ViewModel;
using Microsoft.Phone.Controls;

namespace Lumia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// The background blur's panel. Over the editing control, the focus brush paints what stays
    /// sharp and the blur brush what is blurred; once both are painted the picture is split
    /// between them. The edit button lets the split's mask be brushed by hand, the mode button
    /// steps the blur off, automatic and manual, and the slider sets the manual blur's level.
    /// </summary>
    public partial class DepthOfFieldToolsControl : RotatingControlBase
    {
        private DepthOfFieldEditingControl _editingControl;
        private WriteableBitmap _scribbles;
        private Point _lastPoint;

        public DepthOfFieldToolsControl()
        {
            InitializeComponent();
            DataContext = DepthOfFieldViewModel;
            SetRotationElementsAndContainers();
            Loaded += OnLoaded;

            ShowPortrait = ShowDofOnPortrait;
            ShowLandscapeLeft = ShowDofOnLandscapeLeft;
            ShowLandscapeRight = ShowDofOnLandscapeRight;
            HidePortrait = HideDofOnPortrait;
            HideLandscapeLeft = HideDofOnLandscapeLeft;
            HideLandscapeRight = HideDofOnLandscapeRight;

            HideDofOnPortrait.Begin();
        }

        private DepthOfFieldViewModel DepthOfFieldViewModel { get; set; }

        /// <summary>
        /// Raised with true when the mask editing opens and with false when it closes.
        /// </summary>
        public event EventHandler<bool> DofMaskEditStateChanged;

        public event EventHandler OnDofManipulationStarted;

        public event EventHandler OnDofManipulationCompleted;

        public event EventHandler OnDofTap;

        public bool IsInEditMode
        {
            get { return DepthOfFieldViewModel.IsMaskEditingActive; }
        }

        /// <summary>
        /// Whether the focus brush has painted the part that stays sharp.
        /// </summary>
        public bool IsFocalPointSet
        {
            get { return DepthOfFieldViewModel.IsFocusAdded; }
        }

        /// <summary>
        /// Whether the panel's buttons are hidden, so that the picture shows alone, as while a
        /// stroke is painted.
        /// </summary>
        public bool IsFullScreenMode
        {
            get { return LayoutRoot.Visibility == Visibility.Collapsed; }
            set { LayoutRoot.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (DataContext == null)
            {
                DataContext = DepthOfFieldViewModel;
            }
        }

        /// <summary>
        /// Starts the blur over the picture; the strokes are painted on the editing control.
        /// </summary>
        public async Task ActivateAsync(DepthOfFieldEditingControl editingControl, CancellationToken token)
        {
            await DepthOfFieldViewModel.InitializeAsync(token);

            _editingControl = editingControl;
            _scribbles = null;
            _editingControl.ManipulationStarted += OnStrokeStarted;
            _editingControl.ManipulationDelta += OnStrokeDelta;
            _editingControl.ManipulationCompleted += OnStrokeCompleted;
            _editingControl.Tap += OnEditingControlTap;
            ShowBlurLevelSlider();
        }

        /// <summary>
        /// Ends the blur, handing it to the picture as it is.
        /// </summary>
        public void Deactivate()
        {
            if (IsInEditMode)
            {
                CloseMaskEditing(false);
            }

            _editingControl.ManipulationStarted -= OnStrokeStarted;
            _editingControl.ManipulationDelta -= OnStrokeDelta;
            _editingControl.ManipulationCompleted -= OnStrokeCompleted;
            _editingControl.Tap -= OnEditingControlTap;
            _editingControl = null;
            _scribbles = null;

            DepthOfFieldViewModel.Deactivate();
        }

        /// <summary>
        /// Closes the mask editing, keeping the brushed mask when updateEditMask holds.
        /// </summary>
        public void CloseMaskEditing(bool updateEditMask)
        {
            DepthOfFieldViewModel.CloseMaskEditing(updateEditMask);
            _editingControl.DestroyEditingMask();
            ShowEditButtons(false);

            if (DofMaskEditStateChanged != null)
            {
                DofMaskEditStateChanged(this, false);
            }
        }

        public void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ChangeOrientation(e.Orientation);
        }

        private void FocusBtn_OnClick(object sender, RoutedEventArgs e)
        {
            SelectTool(BlurBackgroundTool.Focus, FocusBtn);
        }

        private void BlurBtn_OnClick(object sender, RoutedEventArgs e)
        {
            SelectTool(BlurBackgroundTool.Blur, BlurBtn);
        }

        private void AddBtn_OnClick(object sender, RoutedEventArgs e)
        {
            SelectTool(BlurBackgroundTool.AddBlurMask, AddBtn);
        }

        private void EraseBtn_OnClick(object sender, RoutedEventArgs e)
        {
            SelectTool(BlurBackgroundTool.EraseBlurMask, EraseBtn);
        }

        private void SelectTool(BlurBackgroundTool tool, ToggleButton button)
        {
            DepthOfFieldViewModel.SetCurrentToolId(tool);
            // A tap on the checked button unchecks it, while its tool stays chosen.
            button.IsChecked = true;
        }

        /// <summary>
        /// Opens the mask editing: the mask shows over the picture, and the add and erase brushes
        /// take the place of the other buttons until the editing closes.
        /// </summary>
        private void EditBtn_OnClick(object sender, RoutedEventArgs e)
        {
            DepthOfFieldViewModel.SetCurrentToolId(BlurBackgroundTool.Edit);
            DepthOfFieldViewModel.ActivateMaskEditing();
            _editingControl.CreateEditingMask();
            _editingControl.EditingMask.Source = DepthOfFieldViewModel.GetEditingMask();
            ShowEditButtons(true);

            if (DofMaskEditStateChanged != null)
            {
                DofMaskEditStateChanged(this, true);
            }
        }

        private void BlurModeBtn_OnClick(object sender, RoutedEventArgs e)
        {
            DepthOfFieldViewModel.SetToNextBlurMode();
            ShowBlurLevelSlider();
        }

        private void BlurLevelSlider_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            DepthOfFieldViewModel.ShowSliderValue = true;
        }

        private void BlurLevelSlider_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            DepthOfFieldViewModel.UpdateAndSetBlurLevel(DepthOfFieldViewModel.SliderValue);
            DepthOfFieldViewModel.ShowSliderValue = false;
        }

        /// <summary>
        /// The level matters only to the manual blur.
        /// </summary>
        private void ShowBlurLevelSlider()
        {
            BlurLevelSlider.Visibility = DepthOfFieldViewModel.IsBlurModeManual ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowEditButtons(bool editing)
        {
            ToolButtonsContainer.Visibility = editing ? Visibility.Collapsed : Visibility.Visible;
            EditButtonsContainer.Visibility = editing ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnStrokeStarted(object sender, ManipulationStartedEventArgs e)
        {
            IsFullScreenMode = true;
            if (OnDofManipulationStarted != null)
            {
                OnDofManipulationStarted(this, EventArgs.Empty);
            }

            _lastPoint = e.ManipulationOrigin;
            Paint(e.ManipulationOrigin);
        }

        private void OnStrokeDelta(object sender, ManipulationDeltaEventArgs e)
        {
            Paint(e.ManipulationOrigin);
        }

        private async void OnStrokeCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            IsFullScreenMode = false;
            if (OnDofManipulationCompleted != null)
            {
                OnDofManipulationCompleted(this, EventArgs.Empty);
            }

            await EndStrokeAsync();
        }

        /// <summary>
        /// A tap paints a dot.
        /// </summary>
        private async void OnEditingControlTap(object sender, GestureEventArgs e)
        {
            _lastPoint = e.GetPosition(_editingControl);
            Paint(_lastPoint);
            await EndStrokeAsync();

            if (OnDofTap != null)
            {
                OnDofTap(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Paints the stroke from the last point to this one, both in the editing control's
        /// coordinates: into the mask while it is edited, else into the scribbles in the chosen
        /// brush's colour.
        /// </summary>
        private void Paint(Point point)
        {
            double width = _editingControl.ActualWidth, height = _editingControl.ActualHeight;
            var tool = DepthOfFieldViewModel.CurrentToolId;
            if (IsInEditMode)
            {
                DepthOfFieldViewModel.DrawToEditMask(point, _lastPoint, width, height);
            }
            else if ((tool == BlurBackgroundTool.Focus || tool == BlurBackgroundTool.Blur) && width >= 1 && height >= 1)
            {
                if (_scribbles == null)
                {
                    _scribbles = new WriteableBitmap((int)width, (int)height);
                }

                var color = ScribbleColor(tool == BlurBackgroundTool.Focus ? UiResources.DepthOfFieldForegroundScribbleColor : UiResources.DepthOfFieldBackgroundScribbleColor);
                ImageProcessing.DrawToMask(_scribbles.Pixels, (uint)_scribbles.PixelWidth, (uint)_scribbles.PixelHeight, point, _lastPoint,
                    width, height, color, new Windows.Foundation.Size(_scribbles.PixelWidth, _scribbles.PixelHeight));
            }

            _lastPoint = point;
        }

        /// <summary>
        /// Once both brushes have painted, the picture is split between them again.
        /// </summary>
        private async Task EndStrokeAsync()
        {
            if (IsInEditMode || _scribbles == null)
            {
                return;
            }

            switch (DepthOfFieldViewModel.CurrentToolId)
            {
                case BlurBackgroundTool.Focus:
                    DepthOfFieldViewModel.IsFocusAdded = true;
                    break;
                case BlurBackgroundTool.Blur:
                    DepthOfFieldViewModel.IsBlurAdded = true;
                    break;
                default:
                    return;
            }

            if (DepthOfFieldViewModel.IsFocusAdded && DepthOfFieldViewModel.IsBlurAdded)
            {
                await DepthOfFieldViewModel.CreateEffectWithSegmentationAsync(_scribbles);
            }
        }

        /// <summary>
        /// The brush's colour from the app's resources, as the segmentation reads it: alpha, red,
        /// green, blue from the high byte down.
        /// </summary>
        private static int ScribbleColor(string key)
        {
            var color = (Color)Application.Current.Resources[key];
            return color.A << 24 | color.R << 16 | color.G << 8 | color.B;
        }

        private void SetRotationElementsAndContainers()
        {
            RotationElements = new List<UIElement>
            {
                FocusBtn,
                BlurBtn,
                EditBtn,
                BlurModeBtn,
                AddBtn,
                EraseBtn
            };
            RotationContainers = new List<UIElement>
            {
                FocusBtnOrientationWrap,
                BlurBtnOrientationWrap,
                EditBtnOrientationWrap,
                BlurModeBtnOrientationWrap,
                AddBtnOrientationWrap,
                EraseBtnOrientationWrap
            };
        }
    }
}
