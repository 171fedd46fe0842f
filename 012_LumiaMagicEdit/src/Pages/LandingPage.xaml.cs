using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Navigation;
using Lumia.AppTk.Framework.MVVM;
using Lumia.AppTk.Framework.MVVM.Jupiter;
using Lumia.CameraApp.L10n;
using Lumia.MagicEdit.ViewModels;

namespace Lumia.MagicEdit.Pages
{
    [PageExport(typeof(LandingViewModel), "/Pages")]
    public partial class LandingPage : PageBase
    {
        private const short PhoneLandscapeImagePortraitColumns = 3;
        private const short DefaultColumns = 2;
        private const short DefaultRows = 2;

        public LandingPage()
        {
            InitializeComponent();
            // Allows all four orientations so the grid layout in ListView_SizeChanged can switch
            // between portrait and landscape.
            DisplayInformation.AutoRotationPreferences =
                DisplayOrientations.Portrait | DisplayOrientations.PortraitFlipped | DisplayOrientations.Landscape | DisplayOrientations.LandscapeFlipped;
            // Layout direction follows the localized resource, so right-to-left languages mirror
            // the page.
            FlowDirection = Localizer.GetString("ResourceFlowDirection") == "RightToLeft" ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        private LandingViewModel ModelImpl
        {
            get { return DataContext as LandingViewModel; }
        }

        private DoubleViewModel ListViewItemWidth
        {
            get { return ListView.Resources["ListViewItemWidth"] as DoubleViewModel; }
        }

        private DoubleViewModel ListViewItemHeight
        {
            get { return ListView.Resources["ListViewItemHeight"] as DoubleViewModel; }
        }

        private IntegerViewModel ListViewMaxItemColumns
        {
            get { return ListView.Resources["ListViewMaxItemColumns"] as IntegerViewModel; }
        }

        private Thickness ListViewPhoneLandscapeImagePortraitExtraMargin
        {
            get { return (Thickness) ListView.Resources["ListViewPhoneLandscapeImagePortraitExtraMargin"]; }
        }

        /// <summary>
        /// Recomputes item size and column count from the new list size; the first item's bitmap
        /// alone decides whether the samples are treated as landscape or portrait.
        /// </summary>
        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ModelImpl.Items.Count > 0)
            {
                var bitmap = ModelImpl.Items[0].Image as Windows.UI.Xaml.Media.Imaging.BitmapSource;
                // PixelWidth stays zero until the bitmap has decoded, so layout is skipped until a
                // later size change arrives after decoding.
                if (bitmap != null && bitmap.PixelWidth > 0) // the size is correctly set only after the bitmap has been set
                {
                    var isImageLandscape = bitmap.PixelWidth > bitmap.PixelHeight;

                    var isScreenLandScape = e.NewSize.Width > e.NewSize.Height;
                    // Reset to two columns first so only the landscape-screen, portrait-image case
                    // ends up with three.
                    ListViewMaxItemColumns.Value = DefaultColumns;
                    // Landscape screen with portrait images: three columns filling the full
                    // height, each narrowed by the extra margin, e.g. width 640 with margins 0
                    // gives items 213 wide.
                    if (isScreenLandScape && !isImageLandscape)
                    {
                        var totalHorizontalMargin = ListViewPhoneLandscapeImagePortraitExtraMargin.Left +
                                                    ListViewPhoneLandscapeImagePortraitExtraMargin.Right;
                        var totalVerticalMargin = ListViewPhoneLandscapeImagePortraitExtraMargin.Top +
                                                  ListViewPhoneLandscapeImagePortraitExtraMargin.Bottom;
                        ListViewItemWidth.Value = System.Math.Floor(e.NewSize.Width / PhoneLandscapeImagePortraitColumns - totalHorizontalMargin);
                        ListViewItemHeight.Value = e.NewSize.Height - totalVerticalMargin;
                        ListViewMaxItemColumns.Value = PhoneLandscapeImagePortraitColumns;
                    }
                    else if (!isScreenLandScape && isImageLandscape)
                    {
                        ListViewItemWidth.Value = e.NewSize.Width;
                        ListViewItemHeight.Value = e.NewSize.Height;
                    }
                    else
                    {
                        ListViewItemWidth.Value = System.Math.Floor(e.NewSize.Width / DefaultColumns);
                        ListViewItemHeight.Value = System.Math.Floor(e.NewSize.Height / DefaultRows);
                    }
                }
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting an item opens the editor for it; when the selection is cleared the
            // SelectedItem is null and that null is passed on.
            ModelImpl.OpenEditor(((Selector) sender as ListView).SelectedItem as LandingItemViewModel);
        }
    }
}
