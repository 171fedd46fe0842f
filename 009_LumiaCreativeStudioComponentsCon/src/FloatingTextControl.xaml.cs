using System.Windows.Controls;
using System.Windows;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.ViewModel;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class FloatingTextControl
    {
        public FloatingTextViewModel FloatingTextViewModel { get; set; }

        public FloatingTextControl()
        {
            InitializeComponent();
            // Parses the localized resource string as a FlowDirection name, so an unrecognized
            // value throws here at construction.
            LayoutRoot.FlowDirection = (FlowDirection)System.Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);

            this.DataContext = FloatingTextViewModel;
        }

        /// <summary>
        /// Landscape pages are shorter, so both labels move up from 420 to 352 to stay on screen;
        /// portrait and any unlisted orientation use 420, the XAML default.
        /// </summary>
        public void ChangeOrientation(Microsoft.Phone.Controls.PageOrientation orientation)
        {
            switch (orientation)
            {
                case Microsoft.Phone.Controls.PageOrientation.Landscape:
                case Microsoft.Phone.Controls.PageOrientation.LandscapeLeft:
                case Microsoft.Phone.Controls.PageOrientation.LandscapeRight:
                    this.SelectedToolNameTextBlock.Margin = new Thickness(0, 352, 0, 0);
                    this.SliderValueTextBlock.Margin = new Thickness(0, 352, 0, 0);
                    break;

                default:
                    this.SelectedToolNameTextBlock.Margin = new Thickness(0, 420, 0, 0);
                    this.SliderValueTextBlock.Margin = new Thickness(0, 420, 0, 0);
                    break;
            }
        }
    }
}
