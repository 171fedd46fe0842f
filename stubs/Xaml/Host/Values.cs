// Part of the UI stand-in: turning XAML text and bound values into property values.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

#if SILVERLIGHT
namespace System.Windows.Host
#else
namespace Windows.UI.Xaml.Host
#endif
{
    internal static class Values
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// A value of the type for an object that may not be one yet.
        /// </summary>
        public static object Coerce(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            }
            type = underlying ?? type;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is string)
            {
                return Convert((string)value, type);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return global::System.Convert.ChangeType(value, type, Invariant);
            }
            if (type == typeof(string))
            {
                return value.ToString();
            }
            return value;
        }

        /// <summary>
        /// The value that XAML text gives for a property of the type.
        /// </summary>
        public static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            text = text.Trim();
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(double))
            {
                return text == "Auto" ? double.NaN : double.Parse(text, Invariant);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(text);
            }
            if (type.IsPrimitive)
            {
                return global::System.Convert.ChangeType(text, type, Invariant);
            }
            if (type == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, Invariant);
            }
            if (type == typeof(Duration))
            {
                return text == "Automatic" || text == "Forever" ? new Duration() : new Duration(TimeSpan.Parse(text, Invariant));
            }
            if (type == typeof(Media.Animation.KeyTime))
            {
                return Media.Animation.KeyTime.FromTimeSpan(TimeSpan.Parse(text, Invariant));
            }
            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            if (type == typeof(Type))
            {
                return Types.FindUiType(text.Split(':').Last());
            }
            var numbers = Numbers(text);
            if (type == typeof(Thickness))
            {
                return numbers.Length == 1 ? new Thickness(numbers[0])
                    : numbers.Length == 2 ? new Thickness(numbers[0], numbers[1], numbers[0], numbers[1])
                    : new Thickness(numbers[0], numbers[1], numbers[2], numbers[3]);
            }
            if (type == typeof(Point))
            {
                return new Point(numbers[0], numbers[1]);
            }
            if (type == typeof(Size))
            {
                return new Size(numbers[0], numbers[1]);
            }
            if (type == typeof(Controls.GridLength))
            {
                if (text == "Auto")
                {
                    return Controls.GridLength.Auto;
                }
                if (text.EndsWith("*"))
                {
                    return new Controls.GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), Invariant), Controls.GridUnitType.Star);
                }
                return new Controls.GridLength(double.Parse(text, Invariant));
            }
            if (type == typeof(Color))
            {
                return ParseColor(text);
            }
            if (type.IsAssignableFrom(typeof(Media.SolidColorBrush)))
            {
                return new Media.SolidColorBrush(ParseColor(text));
            }
            if (type.IsAssignableFrom(typeof(Media.Imaging.BitmapImage)))
            {
                return new Media.Imaging.BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            }
            throw new FormatException("Can't turn \"" + text + "\" into a " + type.Name + ".");
        }

        private static double[] Numbers(string text)
        {
            return text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => double.TryParse(n, NumberStyles.Float, Invariant, out double d) ? d : 0.0)
                .ToArray();
        }

        private static Color ParseColor(string text)
        {
            if (text.StartsWith("#"))
            {
                string hex = text.Substring(1);
                if (hex.Length <= 4)
                {
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                }
                uint argb = uint.Parse(hex, NumberStyles.HexNumber, Invariant);
                if (hex.Length == 6)
                {
                    argb |= 0xFF000000;
                }
                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            var named = typeof(Colors).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (named == null)
            {
                throw new FormatException("No colour named " + text + ".");
            }
            return (Color)named.GetValue(null);
        }
    }
}
