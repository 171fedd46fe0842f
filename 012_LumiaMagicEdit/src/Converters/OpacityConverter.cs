using System;
using Windows.UI.Xaml.Data;

namespace Lumia.MagicEdit.Converters
{
    /// <summary>
    /// Converts opacity to SliderControlGrid's range.
    /// </summary>
    public sealed class OpacityConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets a value indicating whether opacity values are [-1, 0] instead of [0, 1].
        /// </summary>
        public bool NegativePart { get; set; }

        /// <summary>
        /// The Convert method of IValueConverter.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="language">The language of the conversion.</param>
        /// <returns>Converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            double opacity = (double)value;
            // Both halves of the signed range are accepted here; NegativePart picks which half
            // this converter shows.
            if (opacity < -1 || opacity > 1)
            {
                throw new ArgumentOutOfRangeException("Opacity must be between -1 and 1.");
            }

            if (NegativePart)
            {
                // Maps [-1, 0) onto [0, 1): -0.25 becomes 0.75, and any value at or above zero
                // pins the slider at 1.
                return opacity < 0 ? opacity + 1 : 1;
            }

            // Positive half passes through unchanged, and negative values clamp to 0, so two
            // converters can split one signed value.
            return opacity > 0 ? opacity : 0;
        }

        /// <summary>
        /// The ConvertBack method of IValueConverter.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="language">The language of the conversion.</param>
        /// <returns>Converted back value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            double opacity = (double)value;
            // The slider side is always [0, 1], whatever NegativePart says.
            if (opacity < 0 || opacity > 1)
            {
                throw new ArgumentOutOfRangeException("Opacity must be between 0 and 1.");
            }

            // With NegativePart, 0.75 maps back to -0.25; a slider value of 1 gives 0, where both
            // halves meet.
            return NegativePart ? opacity - 1 : opacity;
        }
    }
}
