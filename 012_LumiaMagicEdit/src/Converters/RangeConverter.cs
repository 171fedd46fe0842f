using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace Lumia.MagicEdit.Converters
{
    /// <summary>
    /// Range converter.
    /// </summary>
    public sealed class RangeConverter : FrameworkElement, IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the RangeConverter class.
        /// Custom converter which uses some framework element as converters source.
        /// </summary>
        public RangeConverter()
        {
        }

        /// <summary>
        /// Gets or sets MinValue value in double.
        /// </summary>
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets MaxValue value in double.
        /// </summary>
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Scales a normalized value in [-1, 1] or [0, 1] out to the MinValue..MaxValue range.
            var val = (double)value;
            var min = MinValue;
            var max = MaxValue;
            if (min < 0)
            {
                // With a signed range each sign scales by its own bound: for min -50 and max 100,
                // -0.5 gives 25 in magnitude as -25, and 0.5 gives 50.
                if (val < 0)
                {
                    val *= -min;
                }
                else
                {
                    val *= max;
                }
            }
            else
            {
                // For a range that doesn't go below zero, only the span counts and min is not
                // added: min 10, max 30, value 0.5 gives 10, not 20.
                val *= (max - min);
            }

            return val;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            var val = (double)value;
            var min = MinValue;
            var max = MaxValue;

            // Exact inverse of Convert. A max of 0, or max equal to min, divides by zero and
            // yields infinity or NaN, not an exception.
            if (min < 0)
            {
                if (val < 0)
                {
                    val /= -min;
                }
                else
                {
                    val /= max;
                }
            }
            else
            {
                val /= (max - min);
            }

            return val;
        }

        /// <summary>
        /// MinValue DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(RangeConverter), new PropertyMetadata(0.0));

        /// <summary>
        /// MaxValue DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(RangeConverter), new PropertyMetadata(1.0));
    }
}
