using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.L10n.Resx;
using Windows.UI;
using System.Threading;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Drives the background-blur screen: holds the foreground/background scribble state, the
    /// editable mask and the blur mode, and pushes every change through the controller to the
    /// preview. The controller exists only between InitializeAsync and Close.
    /// </summary>
    public class DepthOfFieldViewModel : SliderViewModelBase
    {
        #region Constants

        /// <summary>
        /// Fully transparent white (alpha 0), so strokes drawn with it clear mask pixels instead of
        /// painting them.
        /// </summary>
        private const int EraserColor = 0x00FFFFFF;

        #endregion

        #region Private fields

        private readonly Windows.UI.Color _dofDrawingForegroundColor;
        private readonly Windows.UI.Color _dofDrawingBackgroundColor;
        private BlurBackgroundTool _currentToolId;
        private DofBlurMode _blurMode;
        private int _maskColor;
        private bool _focusButtonEnabled;
        private bool _focusButtonChecked;
        private bool _blurButtonEnabled;
        private bool _blurButtonChecked;
        private bool _editToolEnabled;
        private bool _blurModeButtonEnabled;
        private bool _addButtonChecked;
        private bool _eraseButtonChecked;
        private bool _focusAdded;
        private BlurBackgroundController _controller;

        #endregion

        #region Ctor

        public DepthOfFieldViewModel()
            : base(SliderItemConfigurations.DepthOfFieldSliderItemConfiguration)
        {
            // Scribble colours come from app resources and are converted because the controller
            // takes Windows Runtime colours, not Silverlight ones.
            var color = (System.Windows.Media.Color)Application.Current.Resources[UiResources.DepthOfFieldBackgroundScribbleColor];
            _dofDrawingBackgroundColor = Windows.UI.Color.FromArgb(color.A, color.R, color.G, color.B);

            color = (System.Windows.Media.Color)Application.Current.Resources[UiResources.DepthOfFieldForegroundScribbleColor];
            _dofDrawingForegroundColor = Windows.UI.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        #endregion

        #region Public properties

        public bool IsMaskEditingActive { get; private set; }

        private DepthOfFieldEffectInfo EffectInfo
        {
            get { return Ctx.ImageAdjust.DofEffect; }
            set { Ctx.ImageAdjust.DofEffect = value; }
        }

        #endregion

        #region Public methods

        public BlurBackgroundTool CurrentToolId
        {
            get { return _currentToolId; }
        }

        /// <summary>
        /// Does nothing when the tool is unchanged, so repeated taps neither reset the buttons nor
        /// show the tool name again. Edit and the default case clear every checked button; the
        /// other tools check one and rely on the paired setters to uncheck its partner.
        /// </summary>
        public void SetCurrentToolId(BlurBackgroundTool value, bool suppressShowToolName = false)
        {
            if (_currentToolId != value)
            {
                _currentToolId = value;
                switch (_currentToolId)
                {
                    case BlurBackgroundTool.Blur:
                        BlurButtonChecked = true;
                        break;
                    case BlurBackgroundTool.Focus:
                        FocusButtonChecked = true;
                        break;
                    case BlurBackgroundTool.Edit:
                        FocusButtonChecked = false;
                        BlurButtonChecked = false;
                        AddButtonChecked = false;
                        EraseButtonChecked = false;
                        break;
                    case BlurBackgroundTool.AddBlurMask:
                        AddButtonChecked = true;
                        break;
                    case BlurBackgroundTool.EraseBlurMask:
                        EraseButtonChecked = true;
                        break;
                    default:
                        BlurButtonChecked = false;
                        FocusButtonChecked = false;
                        AddButtonChecked = false;
                        EraseButtonChecked = false;
                        break;
                }

                // Undefined is the "no tool" state and has no name to show.
                if (!suppressShowToolName && _currentToolId != BlurBackgroundTool.Undefined)
                {
                    ShowSelectedToolName(_currentToolId);  
                }
            }
        }

        public DofBlurMode DofBlurMode
        {
            get { return _blurMode; }
            set
            {
                if (_blurMode != value)
                {
                    _blurMode = value;
                    // Written straight to the shared effect so that the next render already uses
                    // the new mode.
                    Ctx.ImageAdjust.DofEffect.BlurMode = value;
                }
            }
        }

        public bool IsFocusAdded
        {
            get { return _focusAdded; }
            set
            {
                if (_focusAdded != value)
                {
                    _focusAdded = value;
                    // Background strokes only make sense once a foreground stroke exists, so
                    // adding focus is what enables the Blur button.
                    BlurButtonEnabled = _focusAdded;
                }
            }
        }

        public bool IsBlurAdded { get; set; }

        public bool FocusButtonEnabled
        {
            get { return _focusButtonEnabled; }
            set
            {
                _focusButtonEnabled = value;
                OnPropertyChanged("FocusButtonEnabled");
            }
        }

        public bool FocusButtonChecked
        {
            get { return _focusButtonChecked; }
            set
            {
                // The equality guard stops the Focus and Blur setters from calling each other
                // forever, because each one unchecks the other.
                if(_focusButtonChecked != value)
                {
                    _focusButtonChecked = value;

                    if (_focusButtonChecked)
                    {
                        BlurButtonChecked = false;
                    }

                    OnPropertyChanged("FocusButtonChecked");
                }
            }
        }

        public bool BlurButtonEnabled
        {
            get { return _blurButtonEnabled; }
            set
            {
                _blurButtonEnabled = value;
                OnPropertyChanged("BlurButtonEnabled");
            }
        }

        public bool BlurButtonChecked
        {
            get { return _blurButtonChecked; }
            set
            {
                if (_blurButtonChecked != value)
                {
                    _blurButtonChecked = value;

                    if (_blurButtonChecked)
                    {
                        FocusButtonChecked = false;
                    }

                    OnPropertyChanged("BlurButtonChecked");
                }
            }
        }

        public bool EditButtonEnabled
        {
            get { return _editToolEnabled; }
            set
            {
                _editToolEnabled = value;
                OnPropertyChanged("EditButtonEnabled");
            }
        }

        public bool BlurModeButtonEnabled
        {
            get { return _blurModeButtonEnabled; }
            set
            {
                _blurModeButtonEnabled = value;
                OnPropertyChanged("BlurModeButtonEnabled");
            }
        }

        public bool AddButtonChecked
        {
            get { return _addButtonChecked; }
            set
            {
                // The same guard keeps Add and Erase mutually exclusive without endless recursion.
                if(_addButtonChecked != value)
                {
                    _addButtonChecked = value;

                    if (_addButtonChecked)
                    {
                        EraseButtonChecked = false;
                    }

                    OnPropertyChanged("AddButtonChecked");
                }
            }
        }

        public bool EraseButtonChecked
        {
            get { return _eraseButtonChecked; }
            set
            {
                if(_eraseButtonChecked != value)
                {
                    _eraseButtonChecked = value;

                    if (_eraseButtonChecked)
                    {
                        AddButtonChecked = false;
                    }

                    OnPropertyChanged("EraseButtonChecked");
                }
            }
        }

        public bool IsBlurModeManual
        {
            get { return DofBlurMode == DofBlurMode.Blur; }
        }

        public bool HasMask
        {
            get { return EffectInfo != null && EffectInfo.HasMask; }
        }

        public bool IsBusy
        {
            get { return IsBusyViewModel.IsBusy; }
        }

        /// <summary>
        /// Maps the view-model mode onto the pipeline's BlurMode. Any new DofBlurMode value has to
        /// be added here or this throws.
        /// </summary>
        public BlurMode GetDofBlurMode()
        {
            switch (DofBlurMode)
            {
                case DofBlurMode.Off:
                    return BlurMode.Off;
                case DofBlurMode.BlurAuto:
                    return BlurMode.Default;
                case DofBlurMode.Blur:
                    return BlurMode.Manual;
                default:
                    throw new NotImplementedException("unknown BlurMode");
            }
        }

        /// <summary>
        /// Passing true bakes the edited mask into the segmentation mask. Either way the editing
        /// mask is dropped, so the next GetEditingMask builds a fresh one.
        /// </summary>
        public void CloseMaskEditing(bool updateEditMask)
        {
            if (updateEditMask)
            {
                BlurBackgroundController.RegenerateSegmentationMask(EffectInfo, _maskColor);
            }

            EffectInfo.EditingMask = null;
            RefreshBlur();
            RefreshButtonState();
            SetCurrentToolId(BlurBackgroundTool.Undefined);
            IsMaskEditingActive = false;
        }

        public void ActivateMaskEditing()
        {
            DisableBlurForMaskEdit();
            IsMaskEditingActive = true;
        }

        /// <summary>
        /// Renders one frame with blur off so the mask is edited over the sharp photo, then
        /// restores the stored mode so the next refresh blurs again.
        /// </summary>
        private void DisableBlurForMaskEdit()
        {
            EffectInfo.BlurMode = DofBlurMode.Off;
            _controller.RenderPreview(EffectInfo);
            EffectInfo.BlurMode = DofBlurMode;
        }

        /// <summary>
        /// The controller is stored only after initialization succeeds and the token is checked, so
        /// a cancelled start leaves _controller unset.
        /// </summary>
        public async Task InitializeAsync(CancellationToken token)
        {
            var controller = new BlurBackgroundController(FiltersPipelineController);
            await controller.InitializeAsync(_dofDrawingForegroundColor, _dofDrawingBackgroundColor, Ctx.Photo.ImageData.AsBuffer(), token);
            
            token.ThrowIfCancellationRequested();

            InitializeButtonsState();
            
            _controller = controller;
            // Reads the field, not the property, so the saved mode is restored without writing it
            // back into the effect.
            _blurMode = Ctx.ImageAdjust.DofEffect.BlurMode;
            _maskColor = GetMaskColor();
            UpdateSliderValue();
            this.RaiseSliderPropertyChanges();
        }

        /// <summary>
        /// Built lazily with the accent colour and cached on the effect until it is closed or
        /// reset.
        /// </summary>
        public WriteableBitmap GetEditingMask()
        {
            if (EffectInfo.EditingMask == null)
            {
                BlurBackgroundController.GenerateEditingMask(EffectInfo, _maskColor);
            }

            return EffectInfo.EditingMask;
        }

        /// <summary>
        /// Commits the full-resolution output only when a controller exists. Close then releases
        /// the controller, so it is not usable afterwards without InitializeAsync.
        /// </summary>
        public void Deactivate()
        {
            if (_controller != null)
            {
                RenderOutput();  
            }
           
            Close();
        }

        public void Close()
        {
            Reset();
            SetCurrentToolId(BlurBackgroundTool.Undefined);
            _controller.SafeDispose();
            _controller = null;
        }

        /// <summary>
        /// Clears the strokes and the editing mask; the segmentation mask itself is kept, so the
        /// buttons may come back enabled if a mask still exists.
        /// </summary>
        public void Reset()
        {
            EffectInfo.Scribbles = null;
            EffectInfo.EditingMask = null;
            Ctx.ImageAdjust.DofEffect.Scribbles = null;
            Ctx.ImageAdjust.DofEffect.EditingMask = null;
            IsFocusAdded = false;
            IsBlurAdded = false;
            IsMaskEditingActive = false;
            InitializeButtonsState();
        }

        /// <summary>
        /// Returns false when segmentation fails. In that case the effect is replaced with an empty
        /// one and blur is switched off. Both tool buttons are enabled again whatever the outcome.
        /// </summary>
        public async Task<bool> CreateEffectWithSegmentationAsync(WriteableBitmap scribbles)
        {
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilProcessed);
            bool success = true;
            FocusButtonEnabled = false;
            BlurButtonEnabled = false;

            // A new mask with blur off would show nothing, so the mode is moved to automatic
            // first.
            if (DofBlurMode == DofBlurMode.Off)
            {
                DofBlurMode = DofBlurMode.BlurAuto;
            }

            // A new effect object is created for every segmentation, so earlier masks and edits
            // are discarded.
            EffectInfo = new DepthOfFieldEffectInfo
            {
                BlurMode = DofBlurMode,
                BlurLevel = (uint)SliderValue
            };

            try
            {
                await _controller.GenerateSegmentationMaskAsync(EffectInfo, scribbles);
                BlurBackgroundController.GenerateEditingMask(EffectInfo, _maskColor);
                RefreshButtonState();
                _controller.RenderPreview(EffectInfo);
            }
            catch (Exception)
            {
                // Segmentation failed
                EffectInfo = new DepthOfFieldEffectInfo();
                DofBlurMode = DofBlurMode.Off;
                IsBusyViewModel.StopIsBusy();
                RefreshBlur();
                success = false;
            }

            FocusButtonEnabled = true;
            BlurButtonEnabled = true;

            return success;
        }

        public void UpdateAndSetBlurLevel(double blurLevel)
        {
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilProcessed);
            // The slider's double is truncated to a whole number, so 3.9 becomes 3.
            EffectInfo.BlurLevel = (uint)blurLevel;
            RefreshBlur();
        }

        public void DrawToEditMask(Point newPoint, Point previousPoint, double controlWidth, double controlHeight)
        {
            switch (CurrentToolId)
            {
                case BlurBackgroundTool.AddBlurMask:
                    _controller.DrawToEditMask(EffectInfo, newPoint, previousPoint, controlWidth, controlHeight, _maskColor);
                    break;
                case BlurBackgroundTool.EraseBlurMask:
                    _controller.DrawToEditMask(EffectInfo, newPoint, previousPoint, controlWidth, controlHeight, EraserColor);
                    break;
            }
        }

        /// <summary>
        /// Cycles Off → BlurAuto → Blur → Off. Automatic mode resets the level to the slider
        /// default, manual mode takes the current slider value, and Off keeps the level as it was.
        /// </summary>
        public void SetToNextBlurMode()
        {
            switch (DofBlurMode)
            {
                case DofBlurMode.Off:
                    DofBlurMode = DofBlurMode.BlurAuto;
                    ShowToolName(AppResources.NLNokiaCreativeStudioBlurDefaultText);
                    EffectInfo.BlurLevel = (uint)GetDefaultSliderValue();
                    break;

                case DofBlurMode.BlurAuto:
                    DofBlurMode = DofBlurMode.Blur;
                    ShowToolName(AppResources.NLNokiaCreativeStudioBlurManualText);
                    EffectInfo.BlurLevel = (uint)SliderValue;
                    break;

                case DofBlurMode.Blur:
                    DofBlurMode = DofBlurMode.Off;
                    ShowToolName(AppResources.NLNokiaCreativeStudioBlurOffText);
                    break;
            }

            RefreshBlur();
        }

        public void SetIsBusyReadyCallback(Action callback)
        {
            IsBusyViewModel.IsBusyReadyCallback = callback;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Every preview render starts the busy indicator, which is presumably cleared by the ready
        /// callback.
        /// </summary>
        private void RefreshBlur()
        {
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilProcessed);
            EffectInfo.BlurMode = DofBlurMode;
            _controller.RenderPreview(EffectInfo);
        }

        private void RenderOutput()
        {
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilProcessed);
            EffectInfo.BlurMode = DofBlurMode;
            _controller.RenderOutput(EffectInfo);
        }

        /// <summary>
        /// Update editing related button states
        /// </summary>
        private void RefreshButtonState()
        {
            if (HasMask)
            {
                EditButtonEnabled = true;
                BlurModeButtonEnabled = true;

                // Once the mask has been edited by hand, new strokes are disabled, which prevents
                // a re-segmentation from overwriting those edits.
                if (EffectInfo.IsModifiedSegmentationMask)
                {
                    FocusButtonEnabled = false;
                    BlurButtonEnabled = false;
                }
                else
                {
                    FocusButtonEnabled = true;
                    BlurButtonEnabled = true;
                }
            }
            else
            {
                FocusButtonEnabled = true;
                BlurButtonEnabled = true;
                EditButtonEnabled = false;
                BlurModeButtonEnabled = false;
            }
        }

        private void ShowSelectedToolName(BlurBackgroundTool id)
        {
            switch (id)
            {
                case BlurBackgroundTool.Blur:
                    ShowToolName(AppResources.NLNokiaCreativeStudioDoFBackgroundText);
                    break;
                case BlurBackgroundTool.Focus:
                    ShowToolName(AppResources.NLNokiaCreativeStudioDoFForegroundText);
                    break;
                case BlurBackgroundTool.Edit:
                    ShowToolName(AppResources.NLNokiaCreativeStudioDoFEditMaskText);
                    break;
                // The Add tool shows the remove-mask text and Erase shows the add-mask text:
                // adding to the blur mask removes the subject mask, and erasing does the opposite.
                case BlurBackgroundTool.AddBlurMask:
                    ShowToolName(AppResources.NLNokiaCreativeStudioDoFRemoveMaskText);
                    break;
                case BlurBackgroundTool.EraseBlurMask:
                    ShowToolName(AppResources.NLNokiaCreativeStudioDoFAddMaskText);
                    break;
            }
        }

        /// <summary>
        /// Format accent color to a value readable in native graphics code
        /// </summary>
        /// <returns>Accent color as integer</returns>
        private int GetMaskColor()
        {
            System.Windows.Media.Color c = (System.Windows.Media.Color)Application.Current.Resources["PhoneAccentColor"];
            // Packs the colour as ARGB into one int; for example A=255, R=0, G=0x80, B=0xFF gives
            // 0xFF0080FF. When A≥128 the result is negative.
            return c.A << 24 | c.R << 16 | c.G << 8 | c.B;
        }

        private void InitializeButtonsState()
        {
            if (HasMask)
            {
                EditButtonEnabled = true;
                BlurModeButtonEnabled = true;

                if (EffectInfo.IsModifiedSegmentationMask)
                {
                    FocusButtonEnabled = false;
                    BlurButtonEnabled = false;
                }
                else
                {
                    FocusButtonEnabled = true;
                    BlurButtonEnabled = true;
                }
            }
            else
            {
                // With no mask yet, only foreground strokes are allowed. Focus is selected
                // silently so that opening the screen does not show a tool name.
                FocusButtonEnabled = true;
                BlurButtonEnabled = false;
                EditButtonEnabled = false;
                BlurModeButtonEnabled = false;
                SetCurrentToolId(BlurBackgroundTool.Focus, true);  
            }
        }

        private void UpdateSliderValue()
        {
            // The stored blur level is meaningful only when a mask exists; otherwise the slider
            // goes back to its default without showing the change.
            if (Ctx.ImageAdjust.DofEffect.HasMask)
            {
                SliderValue = Ctx.ImageAdjust.DofEffect.BlurLevel;
            }
            else
            {
                ResetSliderValueHiddenFromView();
            }
        }

        #endregion
    }
}
