using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// Marks the point of the viewfinder where the camera focuses: a square centred on it, hidden
    /// until a point is shown.
    /// </summary>
    public class FocusIndicator : Border
    {
        private const double Side = 80;

        public FocusIndicator()
        {
            Width = Side;
            Height = Side;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            IsHitTestVisible = false;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the square centred on the point, in its container's coordinates.
        /// </summary>
        public void ShowAt(Point point)
        {
            Margin = new Thickness(point.X - Side / 2, point.Y - Side / 2, 0, 0);
            Visibility = Visibility.Visible;
        }
    }
}
