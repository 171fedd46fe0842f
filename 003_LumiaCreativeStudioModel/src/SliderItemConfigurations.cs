#region

#endregion

namespace Lumia.CreativeStudio.Model
{
    #region

    #endregion

    /// <summary>
    /// Slider range and step values paired with the range and format shown to the user.
    /// </summary>
    public class SliderItemConfiguration
    {
        #region Fields

        public double SliderValue;
        public double MaxValue;
        
        public double MinValue;
        public double SmallChange;
        public double LargeChange;

        public double UiMaxValue;
        public string UiStringFormat;
        public double UiMinValue;

        #endregion
    } ;

    public static class SliderItemConfigurations
    {
        #region Static fields

        private const double DefaultSliderValue = 0;
        private const double DefaultMinValue = -1;
        /// <summary>
        /// Adjustment sliders run from -1 to 0.999 internally and display as -99 to 99 with no
        /// decimals.
        /// </summary>
        private const double DefaultMaxValue = 0.999;
        private const double DefaultSmallChange = 0.01;
        private const double DefaultLargeChange = 0.100;

        private const double UiDefaultMin = -99;
        private const double UiDefaultMax = 99;
        private const string UiDefaultFormat = "F0";

        private const double BlurSliderMax = 255;
        private const double BlurSliderMin = 1;

        private const double BlurUiMaxValue = 10;
        private const double BlurUiMinValue = 1;
        private const double BlurUiSliderValueDefault = 3;

        #endregion

        #region Constructors

        static SliderItemConfigurations()
        {
            AdjustSliderConfiguration = new SliderItemConfiguration
            {
                SliderValue = DefaultSliderValue,
                MinValue = DefaultMinValue,
                MaxValue = DefaultMaxValue,
                SmallChange = DefaultSmallChange,
                LargeChange = DefaultLargeChange,
                UiMinValue = UiDefaultMin,
                UiMaxValue = UiDefaultMax,
                UiStringFormat = UiDefaultFormat
            };

            // Blur slider works on 1..255 internally but displays 1..10; one step of 28.333... is
            // (255 - 1) / 9 rounded to double, i.e. one displayed unit. The start 57.444... is 1 +
            // 2 * 28.222..., near displayed value 3.
            BlurSliderItemConfiguration = new SliderItemConfiguration
            {
                SliderValue = 57.44444444444444,
                
                MinValue = BlurSliderMin,
                MaxValue = BlurSliderMax, 
                SmallChange = 28.333333333333332,
                LargeChange = 28.333333333333332,
                UiMinValue = BlurUiMinValue,
                UiMaxValue = BlurUiMaxValue,
                UiStringFormat = UiDefaultFormat
            };

            // Same ranges as blur, written as literals, so a change to the blur constants does not
            // carry over here.
            DepthOfFieldSliderItemConfiguration = new SliderItemConfiguration
            {
                SliderValue = 57.44444444444444,
                MinValue = 1,
                MaxValue = 255,
                SmallChange = 28.333333333333332,
                LargeChange = 28.333333333333332,
                UiMinValue = 1,
                UiMaxValue =10,
                UiStringFormat = UiDefaultFormat
            };
        }

        public static SliderItemConfiguration BlurSliderItemConfiguration { get; private set; }

        public static SliderItemConfiguration AdjustSliderConfiguration { get; private set; }

        public static SliderItemConfiguration DepthOfFieldSliderItemConfiguration { get; private set; }
        #endregion
    }

}
