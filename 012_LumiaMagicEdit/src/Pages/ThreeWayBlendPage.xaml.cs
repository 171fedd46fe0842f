using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Lumia.AppTk.Framework.MVVM;
using Lumia.MagicEdit.ViewModels;
using Windows.UI.Xaml.Navigation;

namespace Lumia.MagicEdit.Pages
{
    /// <summary>
    /// ThreeWayBlendPage displays a magic edit blend view with 3 images
    /// </summary>
    [PageExport(typeof(ThreeWayBlendViewModel), "/Pages")]
    public partial class ThreeWayBlendPage
    {
        private const int NumberOfDecimals = 2;
        /// <summary>
        /// Small enough that the nudge below leaves no visible change in Opacity.
        /// </summary>
        private const double TinyValue = 0.000000001;

        /// <summary>
        /// Constructor
        /// </summary>
        public ThreeWayBlendPage()
        {
            this.InitializeComponent();

            InitOrientation();
        }

        /// <summary>
        /// The overridden  SliderOuterGrid
        /// </summary>
        protected override FrameworkElement SliderOuterGridImpl
        {
            get { return this.SliderOuterGrid; }
        }

        private ThreeWayBlendViewModel ViewModelImpl
        {
            get { return this.DataContext as ThreeWayBlendViewModel; }
        }

        private Converters.RangeConverter RangeConverter
        {
            get { return Page.Resources["RangeConverter"] as Converters.RangeConverter; }
        }

        /// <summary>
        /// On page loaded event handler. Perform some updates after page has been really loaded to get some props etc
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThreeWayBlendPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The converter gets the same bounds the sliders bind to, so both work on one range.
            RangeConverter.MaxValue = this.ViewModelImpl.MaxValue;
            RangeConverter.MinValue = this.ViewModelImpl.MinValue;


            // This is a trick to force horizontal and vertical opacity slider to 
            // reach proper (min and max) values for tap / flicks (+/-1) 
            if (ViewModelImpl.Opacity < 0)
            {
                ViewModelImpl.Opacity += TinyValue;
                ViewModelImpl.Opacity -= TinyValue;
            }
            else
            {
                ViewModelImpl.Opacity -= TinyValue;
                ViewModelImpl.Opacity += TinyValue;
            }
        }

        private void Slider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            Slider slider = sender as Slider;

            // Setting Value here raises ValueChanged again; the second pass finds an already
            // rounded value, so the recursion stops after one extra call.
            slider.Value = Math.Round(slider.Value, NumberOfDecimals);
            // Values whose magnitude is under 0.1 snap to zero, so 0.07 or -0.09 become 0 and the
            // blend can rest exactly on the middle shot.
            if (Math.Abs(slider.Value * 10) < 1)
            {
                slider.Value = 0;
            }
        }
    }
}
