using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lumia.CreativeStudio.ViewModel;
using Microsoft.Phone.Controls;
using Lumia.CreativeStudio.Model;
using Lumia.ImageViewer;
using SinglePhotoViewerPage.Extensions;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class ColorPopToolsControl : RotatingControlBase
    {
        #region Fields

        private ColorPopEditingState _editingState;
        private bool _isDrawinEnabled;
        private bool _isProcessingFlooding;
        private ImageViewerControl _imageViewer;
        private Point _lastPoint;
        private byte _drawingValue;

        #endregion

        #region Constructors

        /// <summary>
        ///     Creates a new instance.
        /// </summary>
        public ColorPopToolsControl()
        {
            InitializeComponent();
            DataContext = ColorPopViewModel;
            SetRotationElementsAndContainers();
            Loaded += OnLoaded;
            InitializeStoryBoards();
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Lists ViewModels that are bound to this control.
        /// </summary>
        private IsBusyViewModel IsBusyViewModel { get; set; }

        /// <summary>
        /// Holds the EditingState info.
        /// </summary>
        public ColorPopEditingState EditingState
        {
            get
            {
                return _editingState;
            }
        }

        /// <summary>
        /// Indicates wheter processing is on going
        /// </summary>
        /// <summary>
        /// Whether the panel's buttons are hidden, so that the picture shows alone.
        /// </summary>
        public bool IsFullScreenMode
        {
            get { return LayoutRoot.Visibility == Visibility.Collapsed; }
            set { LayoutRoot.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }

        public bool IsProcessing
        {
            get
            {
                return _isProcessingFlooding;
            }
        }

        /// <summary>
        ///     Exposes the bound ColorPopTool ViewModel
        /// </summary>
        private ColorPopViewModel ColorPopViewModel { get; set; }

        #endregion

        #region Custom event handlers

        /// <summary>
        ///     Defines the event handler for activating/deactivating <see cref="ConfirmToolsControl" />.
        /// </summary>
        public event EventHandler<ColorPopConfirmToolStateChangedArgs> OnColorPopConfirmToolStateChanged;

        /// <summary>
        ///    Defines the event handler for completing manipulation
        /// </summary>
        public event EventHandler OnColorpopManipulationCompleted;

        /// <summary>
        ///     Defines the event handler for starting manipulation
        /// </summary>
        public event EventHandler OnColorpopManipulationStarted;

        /// <summary>
        ///     Defines the event handler for tapping control
        /// </summary>
        public event EventHandler OnColorPopToolsControlTap;

        #endregion

        #region Methods

        /// <summary>
        ///     Initializes storyboards that are needed for animations.
        /// </summary>
        private void InitializeStoryBoards()
        {
            ShowPortrait = ShowColorPopOnPortrait;
            ShowLandscapeLeft = ShowColorPopOnLandscapeLeft;
            ShowLandscapeRight = ShowColorPopOnLandscapeRight;
            HidePortrait = HideColorPopOnPortrait;
            HideLandscapeLeft = HideColorPopOnLandscapeLeft;
            HideLandscapeRight = HideColorPopOnLandscapeRight;

            // Make sure that control is initialized as hided 
            HideColorPopOnPortrait.Begin();
        }

        /// <summary>
        ///     Invoke on load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // This restores the binding if DataContext has been cleared since construction.
            if (DataContext == null)
            {
                DataContext = ColorPopViewModel;
            }
        }

        /// <summary>
        /// Close currently opened mode from the view and model.
        /// </summary>
        /// <param name="mode">Closing mode (cancel/save)</param>
        public void CloseColorPopTool(ColorpopClosingMode mode)
        {
            // Listeners are told the confirm toolbar is closing before the state is reset. The
            // args still carry the mode being closed, not Closed.
            if (OnColorPopConfirmToolStateChanged != null)
            {
                OnColorPopConfirmToolStateChanged(
                            this, new ColorPopConfirmToolStateChangedArgs
                            {
                                IsActive = false,
                                ColorPopEditingState = _editingState
                            });
            }

            switch (_editingState)
            {
                case ColorPopEditingState.Flooding:
                    CloseFloodingMode(mode);
                    break;
                case ColorPopEditingState.ManualEdit:
                    CloseDrawingMode(mode);
                    break;
                // In Closed state there is nothing to tear down, yet the event above has still
                // been raised.
                default:
                    return;
            }
        }

        /// <summary>
        /// Return a new instance of ColorPopViewModel and generate colors strip from picture
        /// </summary>
        public async Task ActivateAsync(ImageViewerControl imageViewer, CancellationToken token)
        {
            // IsBusyViewModel is never assigned in the code shown here, so it must be set before
            // this call.
            IsBusyViewModel.StartIsBusy(IsBusyMode.FullScreenUntilStopped);
            try
            {
                // _imageViewer is stored only after activation succeeds. Drawing handlers use it,
                // so they must not run before ActivateAsync has completed.
                await ColorPopViewModel.Activate(imageViewer, token);
                _imageViewer = imageViewer;

                // Create button
                CreateColorBtns();

                // Visible btn
                ChangeButtonState(ColorpopButtonMode.DominantColorsMode);

                // Set closed mode
                _editingState = ColorPopEditingState.Idle;
                ColorPopViewModel.ShowHintText(ColorPopHintText.First);
            }
            catch (InvalidOperationException)
            {
                ColorPopViewModel.ShowHintText(ColorPopHintText.NoColors);
                throw;
            }
            finally
            {
                IsBusyViewModel.StopIsBusy();
            }
        }

        /// <summary>
        /// Apply changes to color pop and closes color pop tools
        /// </summary>
        public void ApplyColorpop()
        {
            ColorPopViewModel.ApplyColorpop();
        }

        public async Task DeactivateAsync(ColorPopDeactivateMode mode)
        {
            // Get edit state
            if (EditingState != ColorPopEditingState.Idle)
            {
                CloseColorPopTool(ColorpopClosingMode.Close);
            }

            if (mode == ColorPopDeactivateMode.CloseModule)
            {
                // apply and close
                await ColorPopViewModel.CloseAndRenderColorPop();                
            }
        }

        /// <summary>
        /// Reset all color pop settings
        /// </summary>
        public void ResetColorPop()
        {
            ColorPopViewModel.ResetColorPop();
            // The buttons are rebuilt so their colors and checked states match the reset model.
            CreateColorBtns();
        }

        public void Refresh()
        {
            switch (_editingState)
            {
                case ColorPopEditingState.ManualEdit:
                    // After a refresh, for example a rotation, the drawing handlers are attached
                    // again only if draw or erase is still selected. Otherwise drawing stays off
                    // until a button is pressed.
                    if ((DrawColorBtn.IsChecked != null && DrawColorBtn.IsChecked.Value) ||
                        (EraseColorBtn.IsChecked != null && EraseColorBtn.IsChecked.Value))
                    {
                        ActivateDrawing();
                    }
                    break;

                case ColorPopEditingState.Idle:
                case ColorPopEditingState.Flooding:
                default:
                    break;
            }

            ColorPopViewModel.Refresh();
        }

        /// <summary>
        /// Process tap to flooding eating tool 
        /// </summary>
        /// <param name="bitmapPosition">Tap position(bitmap coordinate)</param>
        /// <param name="token">cancellation token</param>
        /// <returns></returns>
        public async Task ProcessTapAsync(Point bitmapPosition, CancellationToken token)
        {
            // Taps are ignored unless flooding mode is open.
            if (_editingState == ColorPopEditingState.Flooding)
            {
                try
                {
                    // IsProcessing reports this flag. The finally block clears it even if the
                    // flood is cancelled through the token or throws.
                    _isProcessingFlooding = true;
                    await ColorPopViewModel.TapToFloodAsync(bitmapPosition, token);
                }
                finally
                {
                    _isProcessingFlooding = false;
                }
            }
        }

        /// <summary>
        /// Update screen orientation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ChangeOrientation(e.Orientation);
        }

        /// <summary>
        /// Close color pop flooding from the model and from the View.
        /// </summary>
        /// <param name="mode">Closing mode (cancel/save)</param>
        private void CloseFloodingMode(ColorpopClosingMode mode)
        {
            ColorPopViewModel.CloseFloodingTool(mode);
            ChangeButtonState(ColorpopButtonMode.DominantColorsMode);
            _editingState = ColorPopEditingState.Idle;
            LayoutRoot.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Return the button of the specified index
        /// </summary>
        /// <param name="index">Button index</param>
        /// <returns>Return a IconToggleButton</returns>
        private IconToggleButton ColorButton(int index)
        {
            switch (index)
            {
                case 0:
                    return ColorBox1Btn;
                case 1:
                    return ColorBox2Btn;
                case 2:
                    return ColorBox3Btn;
                case 3:
                    return ColorBox4Btn;
                case 4:
                    return ColorBox5Btn;
                default:
                    throw new ArgumentException("Wrong color button index");
            }
        }

        /// <summary>
        /// Show eating tool on the image and apply this effect to the image.
        /// </summary>
        private async Task EnableFloodingTool()
        {
            ChangeButtonState(ColorpopButtonMode.FloodingMode);
            // The whole toolbar is collapsed during flooding so taps reach the image.
            // CloseFloodingMode shows it again.
            LayoutRoot.Visibility = Visibility.Collapsed;

            // The state is set before awaiting, so taps that arrive while the tool is opening are
            // already routed to flooding.
            _editingState = ColorPopEditingState.Flooding;
            await ColorPopViewModel.OpenFloodingTool();

            // The confirm toolbar is raised only after the tool has opened, and the args carry
            // Flooding.
            EnableConfirmToolbar();
        }

        /// <summary>
        /// Show confirm toolbar for currently edited element
        /// </summary>
        private void EnableConfirmToolbar()
        {
            if (OnColorPopConfirmToolStateChanged != null)
            {
                OnColorPopConfirmToolStateChanged(
                            this, new ColorPopConfirmToolStateChangedArgs
                                      {
                                          IsActive = true,
                                          ColorPopEditingState = _editingState
                                      });
            }
        }

        /// <summary>
        /// Create the button for each dominant color and hide others
        /// </summary>
        private void CreateColorBtns()
        {
            int index = 0;

            // Create the button for each dominant color, rendered in the front end
            foreach (var dominantColor in ColorPopViewModel.DominantColors)
            {
                // Button slot i always matches dominant color i. DominantColor_OnClick reads the
                // index back from the button's Tag (0 to 4), so the XAML Tags must stay in the
                // same order as ColorButton's switch.
                var button = ColorButton(index);
                button.Background = new SolidColorBrush(dominantColor);
                button.IsEnabled = true;
                button.Visibility = Visibility.Visible;
                // The checked state is taken from the view model, so recreating the buttons after
                // a reset or re-activation shows the current selection.
                button.IsChecked = ColorPopViewModel.IsButtonChecked(index);
                index++;
            }

            // Slots without a dominant color are hidden. If DominantColors yields more than five
            // colors, ColorButton throws ArgumentException on the sixth, so the view model must
            // supply at most five.
            for (; index < 5; index++)
            {
                ColorButton(index).Visibility = Visibility.Collapsed;
            }

            FloodBtn.IsEnabled = true;
        }

        /// <summary>
        ///     Sets <see cref="RotatingControlBase" /> properties needed for  animations.
        /// </summary>
        private void SetRotationElementsAndContainers()
        {
            // Only the tool buttons rotate with the device. The color swatches are not in these
            // lists, so their orientation is never changed.
            RotationElements = new List<UIElement>()
                                   {
                                       DrawColorBtn,
                                       EraseColorBtn,
                                       FloodBtn,
                                       EditBtn
                                   };

            RotationContainers = new List<UIElement>()
                                     {
                                        DrawColorBtnOrientationWrap,
                                        EraseColorBtnOrientationWrap,
                                        FloodColorBtnOrientationWrap,
                                        EditBtnOrientationWrap
                                     };
        }
        
        /// <summary>
        ///  Switch to the drawing tool.
        /// </summary>
        private async Task OpenDrawingMode()
        {
            await ColorPopViewModel.ActivateDrawingModeAsync();
            // Drawing mode starts with both draw and erase unchecked, so nothing is painted until
            // one of them is chosen.
            ChangeButtonState(ColorpopButtonMode.DrawingMode);
            ColorPopViewModel.ShowHintText(ColorPopHintText.EditMask);
            // The state must be Drawing before the event is raised, because listeners receive it
            // in the args.
            _editingState = ColorPopEditingState.ManualEdit;

            if (OnColorPopConfirmToolStateChanged != null)
            {
                OnColorPopConfirmToolStateChanged(
                            this, new ColorPopConfirmToolStateChangedArgs
                                      {
                                          IsActive = true,
                                          ColorPopEditingState = _editingState
                                      });
            }
        }

        /// <summary>
        /// Change buttons states depends on current tools state(from <see cref="ColorpopButtonMode"/>).
        /// </summary>
        /// <param name="mode">Focus mode</param>
        private void ChangeButtonState(ColorpopButtonMode mode)
        {
            switch (mode)
            {
                case ColorpopButtonMode.DominantColorsMode:
                    ColorButtonsContainer.Visibility = Visibility.Visible;
                    ToolSelectionButtonsContainer.Visibility = Visibility.Visible;
                    // Editing mode shows the color and tool rows. The draw/erase row shares grid
                    // row 1 with the tool row, so only one of them is visible at a time.
                    EditButtonsContainer.Visibility = Visibility.Collapsed;

                    EditBtn.IsChecked = false;
                    FloodBtn.IsChecked = false;
                    EditBtn.IsEnabled = true;
                    break;

                case ColorpopButtonMode.DrawingMode:
                    ColorButtonsContainer.Visibility = Visibility.Collapsed;
                    ToolSelectionButtonsContainer.Visibility = Visibility.Collapsed;
                    EditButtonsContainer.Visibility = Visibility.Visible;

                    EraseColorBtn.IsChecked = false;
                    DrawColorBtn.IsChecked = false;
                    break;

                case ColorpopButtonMode.FloodingMode:
                    ColorButtonsContainer.Visibility = Visibility.Collapsed;
                    ToolSelectionButtonsContainer.Visibility = Visibility.Collapsed;
                    // In flooding mode only these two rows are hidden. EditButtonsContainer keeps
                    // the visibility it already had.
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Activate the drawing mode of the color pop
        /// </summary>
        private void ActivateDrawing()
        {
            // Unsubscribe first so that calling this twice, for example from Refresh after a
            // rotation, does not attach the manipulation handlers a second time. A second
            // attachment would paint each delta twice.
            if (_isDrawinEnabled)
            {
                DeactivateDrawing();
            }
            // Panning of the viewer is turned off so one-finger drags paint the mask instead of
            // moving the image. DeactivateDrawing turns it back on.
            _imageViewer.MovingEnabled = false;

            _imageViewer.ManipulationDelta += OnDrawingDelta;
            _imageViewer.ManipulationStarted += OnDrawingStarted;
            _imageViewer.ManipulationCompleted += OnDrawingCompleted;

            _isDrawinEnabled = true;
        }

        /// <summary>
        /// Deactivate the drawing mode of the color pop
        /// </summary>
        private void DeactivateDrawing()
        {
            // This runs even when drawing was never enabled, for example when the draw button is
            // unchecked. Removing a handler that was never added does nothing, and panning is set
            // to enabled either way.
            _imageViewer.MovingEnabled = true;

            _imageViewer.ManipulationDelta -= OnDrawingDelta;
            _imageViewer.ManipulationStarted -= OnDrawingStarted;
            _imageViewer.ManipulationCompleted -= OnDrawingCompleted;

            _isDrawinEnabled = false;
        }

        /// <summary>
        /// Close the drawing mode of the color pop view and also from the model.
        /// </summary>
        /// <param name="mode">Closing mode (cancel/save)</param>
        private void CloseDrawingMode(ColorpopClosingMode mode)
        {
            if (_isDrawinEnabled)
            {
                DeactivateDrawing();
            }
            ColorPopViewModel.DeactivateMaskEditing(mode);
            ChangeButtonState(ColorpopButtonMode.DominantColorsMode);
            _editingState = ColorPopEditingState.Idle;
        }
        /// <summary>
        /// Invoke on drawing manipulation start
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDrawingStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Trigger manipulation started event
            if (OnColorpopManipulationStarted != null)
            {
                OnColorpopManipulationStarted(this, EventArgs.Empty);
            }

            // Hide control during manipulation
            LayoutRoot.Visibility = Visibility.Collapsed;
            // The stroke start point is seeded here. Without it, the first delta would draw a line
            // from the end of the previous stroke.
            _lastPoint = _imageViewer.MapToImageCoordinates(e.ManipulationOrigin, ColorPopViewModel.Ctx.Photo.ImageSize);
        }

        /// <summary>
        /// Event handler for edit button.
        /// </summary>
        private void EditBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // This call is not awaited, so exceptions from the view model are not observed here.
            OpenDrawingMode();
        }

        /// <summary>
        /// Event handler for clicking dominant color buttons.
        /// </summary>
        private void DominantColor_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as IconToggleButton;

            if (button != null)
            {
                // IsChecked has already toggled by the time Click fires, so a checked button means
                // the user just turned this color on.
                if (button.IsChecked != null && button.IsChecked.Value)
                {
                    // Tag holds the color index as text, for example "2" for ColorBox3Btn.
                    // int.Parse throws if a button's Tag is missing or not a number.
                    ColorPopViewModel.EnableDominantColor(int.Parse(button.Tag.ToString()));
                }
                else
                {
                    ColorPopViewModel.DisableDominantColor(int.Parse(button.Tag.ToString()));
                }
            }
        }

        /// <summary>
        /// Invoke on drawing manipulation end
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDrawingCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (OnColorpopManipulationCompleted != null)
            {
                OnColorpopManipulationCompleted(this, EventArgs.Empty);
            }
            LayoutRoot.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Invoke on drawing manipulation state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDrawingDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Pinch gestures and zoom animations are ignored, so zooming with two fingers never
            // leaves marks on the mask.
            if (e.PinchManipulation == null &&
                !_imageViewer.IsZoomingOnGoing)
            {
                var bitmapPosition = _imageViewer.MapToImageCoordinates(e.ManipulationOrigin, ColorPopViewModel.Ctx.Photo.ImageSize);
                // The stroke goes from the previous point to the current one, both in bitmap
                // coordinates. Continuous movement therefore draws connected segments rather than
                // isolated dots.
                ColorPopViewModel.EditMask(bitmapPosition, _lastPoint, _drawingValue);
                // _lastPoint is only advanced while painting. After a pinch ends, the next segment
                // starts from the last painted point.
                _lastPoint = bitmapPosition;
            }
        }

        /// <summary>
        /// Event handler for clicking flooding color button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FloodColorBtn_Click(object sender, RoutedEventArgs e)
        {
            // This call is not awaited either; the click returns before the flooding tool has
            // opened.
            EnableFloodingTool();
        }

        /// <summary>
        /// Event handler for clicking eraser button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EraseColorBtn_Click(object sender, RoutedEventArgs e)
        {
            if (EraseColorBtn.IsChecked != null && EraseColorBtn.IsChecked.Value)
            {
                // Draw and erase exclude each other. Unchecking the other button keeps both from
                // showing as active while only one value is used.
                DrawColorBtn.IsChecked = false;
                // The eraser writes 255 into the mask and the draw button writes 0. Every stroke
                // in OnDrawingDelta passes whichever value was set by the last button pressed.
                _drawingValue = 255;

                ActivateDrawing();
            }
            else
            {
                DeactivateDrawing();
            }
        }

        /// <summary>
        /// Event handler for clicking draw button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DrawColorBtn_Click(object sender, RoutedEventArgs e)
        {
            if (DrawColorBtn.IsChecked != null && DrawColorBtn.IsChecked.Value)
            {
                EraseColorBtn.IsChecked = false;
                _drawingValue = 0;

                ActivateDrawing();
            }
            else
            {
                DeactivateDrawing();
            }
        }
        #endregion
    }
}
