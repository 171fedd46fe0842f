using System;
using Windows.UI.Xaml.Data;

namespace Lumia.MagicEdit.Converters
{
    /// <summary>
    /// Negates a bound boolean in both directions, so the same instance works for two-way bindings.
    /// </summary>
    internal class BooleanNotConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts source object to target format.
        /// </summary>
        /// <remarks>This is be NOT(!) operator.</remarks>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Casting throws when the value is null or not a bool.
            return !(bool)value;
        }

        /// <summary>
        /// Convert back to source.
        /// </summary>
        /// <remarks>This is be NOT(!) operator.</remarks>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            return !(bool)value;
        }

        #endregion
    }
}
