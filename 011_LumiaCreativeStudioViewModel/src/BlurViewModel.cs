using System;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.Model;
using Windows.Foundation;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// The blur tool: a tilt-shift band (LinearBlur) or a circle (RadialBlur) stays sharp and the
    /// rest of the picture is blurred. The shape, the state (off, the default level, or the level
    /// of the slider) and the sharp area make up Ctx.ImageAdjust.BlurEffect, which is sent to the
    /// pipeline whenever it changes. The area control's outline shows the sharp area on the screen
    /// through the BlurArea…, RectangularArea… and CircularArea… properties, and moving or
    /// pinching it sets them.
    /// </summary>
    public class BlurViewModel : SliderViewModelBase
    {
        /// <summary>
        /// The default band is this part of the picture's height, and the default circle's
        /// diameter this part of its shorter side.
        /// </summary>
        private const double DefaultAreaFraction = 1.0 / 3;

        /// <summary>
        /// The sharp area in pixels of the pipeline's output; null stands for the selected shape's
        /// default area, centred on the picture.
        /// </summary>
        private Rect? _blurArea;

        public BlurViewModel()
            : base(SliderItemConfigurations.BlurSliderItemConfiguration)
        {
        }

        /// <summary>
        /// Raised when the selected shape changes.
        /// </summary>
        public event EventHandler BlurModeChanged;

        /// <summary>
        /// Raised when the state changes, and on activation.
        /// </summary>
        public event EventHandler BlurStateChanged;

        /// <summary>
        /// The selected shape; NoBlur when none is.
        /// </summary>
        public BlurEffectType SelectedBlur { get; private set; }

        public BlurToggle BlurState { get; private set; }

        private int DefaultBlurLevel
        {
            get { return (int)GetDefaultSliderValue(); }
        }

        /// <summary>
        /// The top of the band or the circle on the screen.
        /// </summary>
        public double BlurAreaTop
        {
            get { return DisplayArea.Y; }
            set
            {
                var area = BlurArea;
                _blurArea = new Rect(area.X, ToImage(value - GetImageDisplayRect().Y), area.Width, area.Height);
            }
        }

        /// <summary>
        /// The band's height on the screen.
        /// </summary>
        public double RectangularAreaHeight
        {
            get { return DisplayArea.Height; }
            set
            {
                var area = BlurArea;
                _blurArea = new Rect(area.X, area.Y, area.Width, ToImage(value));
            }
        }

        /// <summary>
        /// The circle's left and diameter on the screen.
        /// </summary>
        public double CircularAreaLeft
        {
            get { return DisplayArea.X; }
            set
            {
                var area = BlurArea;
                _blurArea = new Rect(ToImage(value - GetImageDisplayRect().X), area.Y, area.Width, area.Height);
            }
        }

        public double CircularAreaDiameter
        {
            get { return DisplayArea.Width; }
            set
            {
                var area = BlurArea;
                _blurArea = new Rect(area.X, area.Y, ToImage(value), ToImage(value));
            }
        }

        private Rect BlurArea
        {
            get { return _blurArea ?? GetDefaultBlurArea(); }
        }

        /// <summary>
        /// The sharp area where the picture shows on the screen.
        /// </summary>
        private Rect DisplayArea
        {
            get
            {
                var area = BlurArea;
                var display = GetImageDisplayRect();
                double ratio = GetDisplayToOriginalImageRatio();
                return new Rect(display.X + area.X * ratio, display.Y + area.Y * ratio, area.Width * ratio, area.Height * ratio);
            }
        }

        /// <summary>
        /// Takes the shape, state, level and area from the context, which a revert, a reframe or a
        /// reopened edit may have changed since the tool was last open.
        /// </summary>
        public void Activate()
        {
            var effect = Ctx.ImageAdjust.BlurEffect;
            SelectedBlur = effect.BlurType;

            if (effect.BlurType == BlurEffectType.NoBlur)
            {
                BlurState = BlurToggle.Off;
                _blurArea = null;
            }
            else
            {
                BlurState = effect.BlurLevel == DefaultBlurLevel ? BlurToggle.Default : BlurToggle.Manual;
                _blurArea = effect.BlurArea;
            }

            if (BlurState == BlurToggle.Manual)
            {
                SliderValue = effect.BlurLevel;
            }
            else
            {
                ResetSliderValueHiddenFromView();
            }

            RaiseSliderPropertyChanges();
            OnBlurAreaChanged();
            OnBlurStateChanged();
        }

        /// <summary>
        /// The blur is applied while the tool is open, so closing only takes the shown name away.
        /// </summary>
        public void Deactivate()
        {
            ClearToolName();
        }

        /// <summary>
        /// Back to the slider's default, unseen until the tool is next activated.
        /// </summary>
        public void ResetSliderValue()
        {
            ResetSliderValueHiddenFromView();
        }

        /// <summary>
        /// Selecting a shape starts it with its default area, and turns an Off blur to the default
        /// level. Selecting the selected shape again turns the blur off, as its toggle button
        /// unchecks.
        /// </summary>
        public void OnBlurSelection(BlurEffectType blurType)
        {
            var state = BlurState;
            if (blurType == SelectedBlur)
            {
                SelectedBlur = BlurEffectType.NoBlur;
                state = BlurToggle.Off;
                ShowToolName(AppResources.NLNokiaCreativeStudioBlurOffText);
            }
            else
            {
                SelectedBlur = blurType;
                _blurArea = null;
                if (state == BlurToggle.Off)
                {
                    state = BlurToggle.Default;
                }

                ShowToolName(blurType == BlurEffectType.RadialBlur
                    ? AppResources.NLNokiaCreativeStudioBlurRadialText
                    : AppResources.NLNokiaCreativeStudioBlurTiltShiftText);
            }

            var stateChanged = state != BlurState;
            BlurState = state;
            ApplyBlurEffect();
            OnBlurAreaChanged();

            if (BlurModeChanged != null)
            {
                BlurModeChanged(this, EventArgs.Empty);
            }

            if (stateChanged)
            {
                OnBlurStateChanged();
            }
        }

        /// <summary>
        /// Cycles Off → Default → Manual → Off. Default blurs at the slider's default level,
        /// Manual at the slider's level.
        /// </summary>
        public void SetToNextBlurState()
        {
            switch (BlurState)
            {
                case BlurToggle.Off:
                    BlurState = BlurToggle.Default;
                    ShowToolName(AppResources.NLNokiaCreativeStudioBlurDefaultText);
                    break;

                case BlurToggle.Default:
                    BlurState = BlurToggle.Manual;
                    ShowToolName(AppResources.NLNokiaCreativeStudioBlurManualText);
                    break;

                case BlurToggle.Manual:
                    BlurState = BlurToggle.Off;
                    ShowToolName(AppResources.NLNokiaCreativeStudioBlurOffText);
                    break;
            }

            ApplyBlurEffect();
            OnBlurStateChanged();
        }

        /// <summary>
        /// Applies the slider's level, once a slider drag has ended.
        /// </summary>
        public void UpdateBlurLevel()
        {
            ApplyBlurEffect();
        }

        /// <summary>
        /// Applies the sharp area after the area control's outline was moved or pinched.
        /// </summary>
        public void UpdateBlurArea()
        {
            if (IsBlurOn)
            {
                ApplyBlurEffect();
            }
        }

        /// <summary>
        /// Back to the selected shape's default area. Nothing is applied while the blur is off,
        /// so a stored blur is kept until the tool is activated.
        /// </summary>
        public void ResetBlurArea()
        {
            _blurArea = null;
            UpdateBlurArea();
            OnBlurAreaChanged();
        }

        private bool IsBlurOn
        {
            get { return BlurState != BlurToggle.Off && SelectedBlur != BlurEffectType.NoBlur; }
        }

        /// <summary>
        /// Sends the effect to the context and the pipeline when it differs from the context's:
        /// an unchanged effect renders nothing, and the busy indicator would wait for a frame
        /// that never comes.
        /// </summary>
        private void ApplyBlurEffect()
        {
            var effect = CreateBlurEffect();
            if (effect.Equals(Ctx.ImageAdjust.BlurEffect))
            {
                return;
            }

            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilProcessed);
            // Set as a whole, so an active blur turns the depth-of-field effect off, as the
            // pipeline does.
            Ctx.ImageAdjust.BlurEffect = effect;
            FiltersPipelineController.SetBlurEffect(effect);
        }

        private BlurEffectInfo CreateBlurEffect()
        {
            if (!IsBlurOn)
            {
                return new BlurEffectInfo();
            }

            return new BlurEffectInfo
            {
                BlurType = SelectedBlur,
                BlurLevel = BlurState == BlurToggle.Manual ? (int)SliderValue : DefaultBlurLevel,
                BlurArea = BlurArea
            };
        }

        private double ToImage(double displayLength)
        {
            return displayLength / GetDisplayToOriginalImageRatio();
        }

        /// <summary>
        /// A band across the whole width for LinearBlur, a square whose inscribed circle stays
        /// sharp for RadialBlur, both centred on the pipeline's output.
        /// </summary>
        private Rect GetDefaultBlurArea()
        {
            var size = FiltersPipelineController.OutputSize;
            if (SelectedBlur == BlurEffectType.LinearBlur)
            {
                var height = size.Height * DefaultAreaFraction;
                return new Rect(0, (size.Height - height) / 2, size.Width, height);
            }

            var diameter = Math.Min(size.Width, size.Height) * DefaultAreaFraction;
            return new Rect((size.Width - diameter) / 2, (size.Height - diameter) / 2, diameter, diameter);
        }

        /// <summary>
        /// The outline moves to the area.
        /// </summary>
        private void OnBlurAreaChanged()
        {
            OnPropertyChanged(nameof(BlurAreaTop));
            OnPropertyChanged(nameof(RectangularAreaHeight));
            OnPropertyChanged(nameof(CircularAreaLeft));
            OnPropertyChanged(nameof(CircularAreaDiameter));
        }

        private void OnBlurStateChanged()
        {
            if (BlurStateChanged != null)
            {
                BlurStateChanged(this, EventArgs.Empty);
            }
        }
    }
}
