using System.Linq.Expressions;
using Lumia.CreativeStudio.Model;

namespace Lumia.CreativeStudio.ViewModel
{
    public class SliderViewModelBase : ViewModelBase
    {
        /// <summary>
        /// 0x200E is the left-to-right mark, so signed numbers keep their sign on the left in
        /// right-to-left languages.
        /// </summary>
        private const char LeftToRightPaddingChar = (char)0x200E;

        private readonly double _minValue;
        private readonly double _maxValue;
        private readonly double _uiValueRange;
        private readonly double _uiMinValue;
        private readonly string _uiStringFormat;
        private readonly double _defaultValue;
        private readonly double _largeChange;
        private readonly double _smallChange;

        private double _sliderValue;

        /// <summary>
        /// The configuration fixes the model range, the displayed range and the format; the default
        /// also serves as the starting value.
        /// </summary>
        protected SliderViewModelBase(SliderItemConfiguration configuration)
        {
            _minValue = configuration.MinValue;
            _maxValue = configuration.MaxValue;
            _uiValueRange = configuration.UiMaxValue - configuration.UiMinValue;
            _uiMinValue = configuration.UiMinValue;
            _uiStringFormat = configuration.UiStringFormat;
            _defaultValue = configuration.SliderValue;
            _smallChange = configuration.SmallChange;
            _largeChange = configuration.LargeChange;
            _sliderValue = _defaultValue;
        }

        public double SliderValue
        {
            get { return _sliderValue; }
            set
            {
                _sliderValue = value;
                // The handler runs before PropertyChanged is raised, so subclasses store the value
                // before the bindings refresh.
                OnSliderValueChangedAction(value);
                OnPropertyChanged("SliderValue");
            }
        }

        public double SliderMaxValue
        {
            get { return _maxValue; }
        }

        public double SliderMinValue
        {
            get { return _minValue; }
        }

        public double SliderSmallChange
        {
            get { return _smallChange; }
        }

        public double SliderLargeChange
        {
            get { return _largeChange; }
        }

        protected virtual double GetDefaultSliderValue()
        {
            return _defaultValue;
        }

        public void ResetSliderValueVisibly()
        {
            SliderValue = _defaultValue;
        }

        /// <summary>
        /// Sets the field without raising events, so the view keeps showing the old position until
        /// RaiseSliderPropertyChanges runs.
        /// </summary>
        protected void ResetSliderValueHiddenFromView()
        {
            _sliderValue = _defaultValue;
        }

        protected void RaiseSliderPropertyChanges()
        {
            OnPropertyChanged(() => SliderValue);
            OnPropertyChanged(() => SliderSmallChange);
            OnPropertyChanged(() => SliderLargeChange);
            OnPropertyChanged(() => SliderMaxValue);
            OnPropertyChanged(() => SliderMinValue);
        }

        protected virtual void OnSliderValueChangedAction(double value)
        {
            ShowSliderValueText(ConvertDoubleToSliderValueUiText(value));
        }

        /// <summary>
        /// Maps the value linearly from the model range to the display range. For example, with
        /// model range -1..1 and display range -100..100, 0.25 gives 25 and shows as "+25".
        /// </summary>
        protected string ConvertDoubleToSliderValueUiText(double value)
        {
            var uiValue = ((value - _minValue) * _uiValueRange / (_maxValue - _minValue)) + _uiMinValue;

            const double roundedZeroMax = 0.5;
            const double roundedZeroMin = -0.5;
            // Values from -0.5 up to, but not including, 0.5 show as "0", so a value that rounds
            // to zero never shows as "+0" or "-0".
            if (uiValue >= roundedZeroMin && uiValue < roundedZeroMax)
            {
                return "0";
            }

            // A plus sign is added only for positive values; negative values already get their
            // minus sign from ToString.
            return uiValue >= roundedZeroMax 
                ? LeftToRightPaddingChar + "+" + uiValue.ToString(_uiStringFormat) 
                : LeftToRightPaddingChar + uiValue.ToString(_uiStringFormat);
        }
    }
}
