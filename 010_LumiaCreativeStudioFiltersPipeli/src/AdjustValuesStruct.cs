namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// The tone adjustments, each from −1 to 1 with 0 for none. A class, so that a copy can be
    /// made into an instance that others hold.
    /// </summary>
    public class AdjustValuesStruct
    {
        public float Vibrance { get; set; }

        public float Shadows { get; set; }

        public float Brightness { get; set; }

        public float Clarity { get; set; }

        public float ColorTone { get; set; }

        /// <summary>
        /// Overwrites all five values of target, which must not be null; this instance is left
        /// unchanged.
        /// </summary>
        public void CopyTo(AdjustValuesStruct target)
        {
            target.Vibrance = Vibrance;
            target.Shadows = Shadows;
            target.Brightness = Brightness;
            target.Clarity = Clarity;
            target.ColorTone = ColorTone;
        }

        /// <summary>
        /// Exact float comparison with no tolerance, so values reached by different arithmetic may
        /// not match, and NaN never equals anything, itself included.
        /// </summary>
        public bool Equals(float vibrance, float shadows, float brightness, float clarity, float colorTone)
        {
            return Vibrance == vibrance && Shadows == shadows && Brightness == brightness && Clarity == clarity && ColorTone == colorTone;
        }

        public bool IsDefaultValues()
        {
            return Equals(0, 0, 0, 0, 0);
        }

        public override bool Equals(object obj)
        {
            var other = obj as AdjustValuesStruct;
            return other != null && Equals(other.Vibrance, other.Shadows, other.Brightness, other.Clarity, other.ColorTone);
        }

        /// <summary>
        /// Hashes the same five values Equals compares; changing one while the instance is a
        /// dictionary key leaves it under the wrong bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return System.HashCode.Combine(Vibrance, Shadows, Brightness, Clarity, ColorTone);
        }

        /// <summary>
        /// Two nulls are equal and null against an instance is not; the null check keeps Equals
        /// from being called on null.
        /// </summary>
        public static bool operator ==(AdjustValuesStruct a, AdjustValuesStruct b)
        {
            return ReferenceEquals(a, b) || (a is object && a.Equals(b));
        }

        public static bool operator !=(AdjustValuesStruct a, AdjustValuesStruct b)
        {
            return !(a == b);
        }
    }
}
