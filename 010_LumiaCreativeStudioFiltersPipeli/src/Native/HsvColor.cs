using System;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    /// <summary>
    /// A colour given as 0xAARRGGBB, with its hue, saturation and value. Two colours are equal when
    /// their ColorArgb values are.
    /// </summary>
    public struct HsvColor : IEquatable<HsvColor>
    {
        /// <summary>
        /// Below this saturation (0 to 1) a colour counts as grey and has no hue to pick.
        /// </summary>
        internal const double MinSaturation = 0.2;

        /// <summary>
        /// Below this value (0 to 1) a colour counts as black and has no hue to pick.
        /// </summary>
        internal const double MinValue = 0.15;

        private readonly uint _colorArgb;
        private readonly double _hue;
        private readonly double _saturation;
        private readonly double _value;

        internal HsvColor(uint colorArgb)
        {
            _colorArgb = colorArgb;
            int r = (int)(colorArgb >> 16 & 0xFF);
            int g = (int)(colorArgb >> 8 & 0xFF);
            int b = (int)(colorArgb & 0xFF);
            int max = Math.Max(r, Math.Max(g, b));
            int delta = max - Math.Min(r, Math.Min(g, b));

            _value = max / 255.0;
            _saturation = max == 0 ? 0 : (double)delta / max;
            if (delta == 0)
            {
                _hue = 0;
            }
            else if (max == r)
            {
                _hue = 60.0 * (g - b) / delta;
            }
            else if (max == g)
            {
                _hue = 60.0 * (b - r) / delta + 120;
            }
            else
            {
                _hue = 60.0 * (r - g) / delta + 240;
            }
            if (_hue < 0)
            {
                _hue += 360;
            }
        }

        public uint ColorArgb
        {
            get { return _colorArgb; }
        }

        /// <summary>
        /// Degrees, 0 (red) up to 360.
        /// </summary>
        internal double Hue
        {
            get { return _hue; }
        }

        /// <summary>
        /// Whether the colour is neither grey nor black, so that its hue means something.
        /// </summary>
        internal bool IsChromatic
        {
            get { return _saturation >= MinSaturation && _value >= MinValue; }
        }

        /// <summary>
        /// How far apart two hues are around the colour circle, 0 to 180 degrees.
        /// </summary>
        internal static double HueDistance(double hue, double otherHue)
        {
            double distance = Math.Abs(hue - otherHue) % 360;
            return distance > 180 ? 360 - distance : distance;
        }

        public bool Equals(HsvColor other)
        {
            return _colorArgb == other._colorArgb;
        }

        public override bool Equals(object obj)
        {
            return obj is HsvColor && Equals((HsvColor)obj);
        }

        public override int GetHashCode()
        {
            return _colorArgb.GetHashCode();
        }
    }
}
