using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Lumia.AppTk.Framework.MVVM;
using Lumia.MagicEdit.Converters;
using Lumia.MagicEdit.ViewModels;
using Windows.UI.Xaml.Navigation;

namespace Lumia.MagicEdit.Pages
{
    /// <summary>
    /// TwoWayBlendPage displays a magic edit blend view with two merged images
    /// </summary>
    [PageExport(typeof(TwoWayBlendViewModel), "/Pages")]
    public partial class TwoWayBlendPage
    {
        private const int NumberOfDecimals = 2;

        /// <summary>
        /// Constructor
        /// </summary>
        public TwoWayBlendPage()
        {
            InitializeComponent();
            InitOrientation();
        }

        /// <summary>
        /// Page overridden  SliderOuterGrid
        /// </summary>
        protected override FrameworkElement SliderOuterGridImpl
        {
            get { return this.SliderOuterGrid; }
        }

        private TwoWayBlendViewModel ViewModelImpl
        {
            get { return this.DataContext as TwoWayBlendViewModel; }
        }

        /// <summary>
        /// Both sliders share this handler and the TwoWay Opacity binding, so the rounded value
        /// also reaches the view model.
        /// </summary>
        private void Slider_ValueChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            Slider slider = sender as Slider;

            // Rounds to two decimals, for example 0.4567 becomes 0.46. The assignment fires
            // ValueChanged once more, and that call changes nothing.
            slider.Value = Math.Round(slider.Value, NumberOfDecimals);
        }
    }
}
