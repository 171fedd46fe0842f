using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Lumia.MagicEdit.Converters
{
    /// <summary>
    /// Boolean converter to visibility.
    /// </summary>
    public sealed class BooleanVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets invert logic state.
        /// </summary>
        public bool Invert { get; set; }

        #region Implementation of IValueConverter

        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Invert flips the mapping: with Invert true, false shows the element and true
            // collapses it.
            return ((bool)value != Invert) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Inverse of Convert: Visible gives true unless Invert is set, in which case Collapsed
            // gives true.
            return !((((Visibility)value) == Visibility.Visible) == Invert);
        }

        #endregion
    }
}
