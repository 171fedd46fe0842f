using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Lumia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// A button carrying a bitmap in ImageSource for its template to show.
    /// </summary>
    public class IconButton : Button
    {
        /// <summary>
        /// Registered with no metadata, so the default is null and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource",
            typeof(BitmapSource),
            typeof(IconButton),
            null);

        public BitmapSource ImageSource
        {
            get { return (BitmapSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }
}
