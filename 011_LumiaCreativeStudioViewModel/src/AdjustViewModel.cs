using System.Linq.Expressions;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.Model;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// View model for the tonal adjustments, where at most one adjustment is selected at a time and
    /// the shared slider edits whichever one is selected.
    /// </summary>
    public class AdjustViewModel : SliderViewModelBase
    {
        /// <summary>
        /// Decides which ImageAdjust field slider moves write to; Undefined means slider moves
        /// change no adjustment.
        /// </summary>
        private Adjustment _selectedAdjustment;

        private bool _vibranceAndDesaturationIsSelected;
        private bool _shadowsIsSelected;
        private bool _brightnessIsSelected;
        private bool _clarityIsSelected;
        private bool _colorToneIsSelected;

        public AdjustViewModel()
            : base(SliderItemConfigurations.AdjustSliderConfiguration)
        {
        }

        /// <summary>
        /// Setting this also runs ApplyAutoEnhance, so turning autofix on clears every manual
        /// adjustment.
        /// </summary>
        public bool AutofixSelected
        {
            get { return Ctx.ImageAdjust.AutoFix; }
            set
            {
                Ctx.ImageAdjust.AutoFix = value;
                OnPropertyChanged("AutofixSelected");
                ApplyAutoEnhance();
            }
        }

        public string BrightnessValue
        {
            get { return ConvertDoubleToSliderValueUiText(Ctx.ImageAdjust.Brightness); }
        }

        public string ShadowsValue
        {
            get { return ConvertDoubleToSliderValueUiText(Ctx.ImageAdjust.Shadows); }
        }

        public string ColorToneValue
        {
            get { return ConvertDoubleToSliderValueUiText(Ctx.ImageAdjust.ColorTone); }
        }

        public string ClarityValue
        {
            get { return ConvertDoubleToSliderValueUiText(Ctx.ImageAdjust.Clarity); }
        }

        public string VibranceAndDesaturationValue
        {
            get { return ConvertDoubleToSliderValueUiText(Ctx.ImageAdjust.VibranceAndDesaturation); }
        }

        public bool VibranceAndDesaturationIsSelected
        {
            get
            {
                return _vibranceAndDesaturationIsSelected;
            }
            set
            {
                // The field is stored before SetSelectedAdjustment runs, so the OnPropertyChanged
                // calls inside it already see this adjustment as selected.
                _vibranceAndDesaturationIsSelected = value;
                if (value)
                {
                    SetSelectedAdjustment(Adjustment.VibranceAndDesaturation);
                    // Setting the other flags to false never re-enters a selection path, because
                    // each setter only acts further when the value is true.
                    UnselectOtherAdjustments(Adjustment.VibranceAndDesaturation);
                }
                OnPropertyChanged("VibranceAndDesaturationIsSelected");
            }
        }

        public bool ShadowsIsSelected
        {
            get
            {
                return _shadowsIsSelected;
            }
            set
            {
                _shadowsIsSelected = value;
                if (value)
                {
                    SetSelectedAdjustment(Adjustment.Shadows);
                    UnselectOtherAdjustments(Adjustment.Shadows);
                }
                OnPropertyChanged("ShadowsIsSelected");
            }
        }

        public bool BrightnessIsSelected
        {
            get
            {
                return _brightnessIsSelected;
            }
            set
            {
                _brightnessIsSelected = value;
                if (value)
                {
                    SetSelectedAdjustment(Adjustment.Brightness);
                    UnselectOtherAdjustments(Adjustment.Brightness);
                }
                OnPropertyChanged("BrightnessIsSelected");
            }
        }

        public bool ClarityIsSelected
        {
            get
            {
                return _clarityIsSelected;
            }
            set
            {
                _clarityIsSelected = value;
                if (value)
                {
                    SetSelectedAdjustment(Adjustment.Clarity);
                    UnselectOtherAdjustments(Adjustment.Clarity);
                }
                OnPropertyChanged("ClarityIsSelected");
            }
        }

        public bool ColorToneIsSelected
        {
            get
            {
                return _colorToneIsSelected;
            }
            set
            {
                _colorToneIsSelected = value;
                if (value)
                {
                    SetSelectedAdjustment(Adjustment.ColorTone);
                    UnselectOtherAdjustments(Adjustment.ColorTone);
                }
                OnPropertyChanged("ColorToneIsSelected");
            }
        }

        /// <summary>
        /// True when no adjustment is selected; it raises no change notification of its own, so
        /// bindings read it only when something else refreshes them.
        /// </summary>
        public bool AllAdjusmentsUnselected
        {
            get
            {
                return !(
                    _brightnessIsSelected ||
                    _clarityIsSelected ||
                    _colorToneIsSelected ||
                    _shadowsIsSelected ||
                    _vibranceAndDesaturationIsSelected);
            }
        }

        /// <summary>
        /// Refreshes the value labels, the autofix state and the slider limits, so the view matches
        /// ImageAdjust again when the screen is shown.
        /// </summary>
        public void Activate()
        {
            UpdateSliderToolValues();
            UpdateAutofixVisuals();
            RaiseSliderPropertyChanges();
        }

        private void UpdateAutofixVisuals()
        {
            OnPropertyChanged(() => AutofixSelected);
        }

        /// <summary>
        /// Clears all selections without touching the stored adjustment values; the slider goes
        /// back to its default without writing to any adjustment.
        /// </summary>
        public void ResetSliderToolSelections()
        {
            BrightnessIsSelected = false;
            ClarityIsSelected = false;
            ColorToneIsSelected = false;
            ShadowsIsSelected = false;
            VibranceAndDesaturationIsSelected = false;
            SetSelectedAdjustment(Adjustment.Undefined);
        }

        protected override void OnSliderValueChangedAction(double value)
        {
            // The base call shows the value text first; the switch below then stores the value in
            // the selected adjustment only.
            base.OnSliderValueChangedAction(value);

            // The slider works in double while ImageAdjust stores float, so some precision is lost
            // here.
            var v = (float)value;
            switch (_selectedAdjustment)
            {
                case Adjustment.Brightness:
                    {
                        Ctx.ImageAdjust.Brightness = v;
                        OnPropertyChanged(() => BrightnessValue);
                    }
                    break;
                case Adjustment.Clarity:
                    {
                        Ctx.ImageAdjust.Clarity = v;
                        OnPropertyChanged(() => ClarityValue);
                    }
                    break;
                case Adjustment.ColorTone:
                    {
                        Ctx.ImageAdjust.ColorTone = v;
                        OnPropertyChanged(() => ColorToneValue);
                    }
                    break;
                case Adjustment.VibranceAndDesaturation:
                    {
                        Ctx.ImageAdjust.VibranceAndDesaturation = v;
                        OnPropertyChanged(() => VibranceAndDesaturationValue);
                    }
                    break;
                case Adjustment.Shadows:
                    {
                        Ctx.ImageAdjust.Shadows = v;
                        OnPropertyChanged(() => ShadowsValue);
                    }
                    break;
                case Adjustment.Undefined:
                default:
                    break;
            }

            // Sends all five values to the pipeline on every move, even when no adjustment is
            // selected.
            SetAdjustments(Ctx.ImageAdjust);
        }

        /// <summary>
        /// The adjustment is stored before SliderValue is set, because setting SliderValue runs
        /// OnSliderValueChangedAction, which writes to the adjustment stored here. With the stored
        /// value assigned back, that write leaves the value unchanged.
        /// </summary>
        private void SetSelectedAdjustment(Adjustment id)
        {
            _selectedAdjustment = id;
            switch (id)
            {
                case Adjustment.Undefined:
                    {
                        // Resets the slider through its field, so no change handler runs and no
                        // adjustment is written.
                        ResetSliderValueHiddenFromView();
                    }
                    break;
                case Adjustment.Brightness:
                    {
                        SliderValue = Ctx.ImageAdjust.Brightness;
                    }
                    break;
                case Adjustment.Clarity:
                    {
                        SliderValue = Ctx.ImageAdjust.Clarity;
                    }
                    break;
                case Adjustment.ColorTone:
                    {
                        SliderValue = Ctx.ImageAdjust.ColorTone;
                    }
                    break;
                case Adjustment.VibranceAndDesaturation:
                    {
                        SliderValue = Ctx.ImageAdjust.VibranceAndDesaturation;
                    }
                    break;
                case Adjustment.Shadows:
                    {
                        SliderValue = Ctx.ImageAdjust.Shadows;
                    }
                    break;
                default:
                    break;
            }

            ShowSelectedAdjustmentName(id);
        }

        /// <summary>
        /// Clearing a flag that is already false still raises its PropertyChanged event.
        /// </summary>
        private void UnselectOtherAdjustments(Adjustment id)
        {
            if (id != Adjustment.Brightness)
            {
                BrightnessIsSelected = false;
            }

            if (id != Adjustment.ColorTone)
            {
                ColorToneIsSelected = false;
            }

            if (id != Adjustment.Clarity)
            {
                ClarityIsSelected = false;
            }

            if (id != Adjustment.Shadows)
            {
                ShadowsIsSelected = false;
            }

            if (id != Adjustment.VibranceAndDesaturation)
            {
                VibranceAndDesaturationIsSelected = false;
            }
        }

        private void UpdateSliderToolValues()
        {
            OnPropertyChanged(() => BrightnessValue);
            OnPropertyChanged(() => ShadowsValue);
            OnPropertyChanged(() => VibranceAndDesaturationValue);
            OnPropertyChanged(() => ClarityValue);
            OnPropertyChanged(() => ColorToneValue);
        }

        private void ShowSelectedAdjustmentName(Adjustment id)
        {
            switch (id)
            {
                case Adjustment.Brightness:
                    {
                        ShowToolName(AppResources.NLNokiaCreativeStudioBrightnessText);
                    }
                    break;
                case Adjustment.Clarity:
                    {
                        ShowToolName(AppResources.NLNokiaCreativeStudioClarityText);
                    }
                    break;
                case Adjustment.ColorTone:
                    {
                        ShowToolName(AppResources.NLNokiaCreativeStudioColourToneText);
                    }
                    break;
                case Adjustment.VibranceAndDesaturation:
                    {
                        ShowToolName(AppResources.NLNokiaCreativeStudioVibranceText);
                    }
                    break;
                case Adjustment.Shadows:
                    {
                        ShowToolName(AppResources.NLNokiaCreativeStudioShadowsText);
                    }
                    break;
            }
        }

        private void ApplyAutoEnhance()
        {
            // The busy state is started here for both the on and the off case; it is never ended
            // in this class.
            IsBusyViewModel.StartIsBusy(IsBusyMode.TopUntilProcessed);

            // adjustParams refers to the same object as Ctx.ImageAdjust, so the reset below
            // changes the shared state.
            var adjustParams = Ctx.ImageAdjust;

            if (adjustParams.AutoFix)
            {
                ShowToolName(AppResources.NLNokiaCreativeStudioAutofixText);
                // Values are reset and relabelled before the selections are cleared. Clearing the
                // selections only resets the slider through its hidden path and does not rewrite
                // any value.
                ResetAdjustments(adjustParams);
                UpdateSliderToolValues();
                ResetSliderToolSelections();
            }

            // Runs whether autofix was switched on or off; switching it off keeps the current
            // values, which are already zero after an earlier autofix.
            FiltersPipelineController.SetAutoEnhance(adjustParams.AutoFix);
        }

        private void ResetAdjustments(ImageAdjustParams adjustParams)
        {
            adjustParams.ResetAdjustments();
            SetAdjustments(adjustParams);
        }

        private void SetAdjustments(ImageAdjustParams adjustParams)
        {
            // The pipeline takes its parameters in this order, which is not the order the
            // properties are declared in; a mismatch swaps adjustments without any compile error.
            FiltersPipelineController.SetAdjustments(
                adjustParams.VibranceAndDesaturation,
                adjustParams.Shadows,
                adjustParams.Brightness,
                adjustParams.Clarity,
                adjustParams.ColorTone);
        }
    }
}
