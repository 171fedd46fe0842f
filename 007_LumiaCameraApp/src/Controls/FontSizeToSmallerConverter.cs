using Windows.UI.Xaml.Data;

namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// Converts the given value by multiplying it with pre-defined factor
    /// </summary>
    public class FontSizeToSmallerConverter : IValueConverter
    {
        /// <summary>
        /// E.g. a font size of 60 becomes 39.6; ConvertBack divides by the same factor so the two
        /// are inverses.
        /// </summary>
        const double factor = 0.66; //!< Multiply value by this factor (since font sizes differ each other)
        public object Convert(object value, System.Type targetType, object parameter, string language)
        {
            return (double)value * factor;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, string language)
        {
            return (double)value / factor;
        }
    }
}
