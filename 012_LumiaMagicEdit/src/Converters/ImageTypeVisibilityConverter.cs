using System;
using Lumia.MagicEdit.Models;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Lumia.MagicEdit.Converters
{
    /// <summary>
    /// Converts image type to visibility.
    /// </summary>
    public sealed class ImageTypeVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts image type to visibility.
        /// </summary>
        /// <returns>Visible when ImageType is Custom, otherwise Collapsed.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The cast throws when the bound value is null or not an ImageType.
            ImageType imageType = (ImageType)value;

            // Only the Custom variant shows the bound element; every other type collapses it.
            return (imageType == ImageType.Custom) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Converting visibility back to image type is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
