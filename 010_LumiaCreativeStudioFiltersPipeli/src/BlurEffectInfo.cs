/*
 * Holds one blur setting (type, level, area) with value equality, so two settings that blur alike
 * compare equal; CopyTo writes the same three values into an existing instance.
 */
using System.Diagnostics;
using Windows.Foundation;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    [DebuggerDisplay("Type = {BlurType}, Level = {BlurLevel}, Area = {BlurArea}")]
    public class BlurEffectInfo
    {
        public BlurEffectType BlurType { get; set; }
        public int BlurLevel { get; set; }
        public Rect BlurArea { get; set; }

        public BlurEffectInfo()
        {
            BlurType = BlurEffectType.NoBlur;
            this.BlurArea = new Rect();
        }

        /// <summary>
        /// Overwrites all three properties of the given instance, which must not be null.
        /// </summary>
        public void CopyTo(BlurEffectInfo blurEffect)
        {
            blurEffect.BlurType = BlurType;
            blurEffect.BlurLevel = BlurLevel;
            blurEffect.BlurArea = BlurArea;
        }

        /// <summary>
        /// Reached only from Equals(object) after the null and type checks, so other is non-null;
        /// when both are NoBlur the level is ignored, e.g. NoBlur level 3 equals NoBlur level 0
        /// with the same area.
        /// </summary>
        protected bool Equals(BlurEffectInfo other)
        {
            if (BlurType == BlurEffectType.NoBlur)
            {
                return BlurType == other.BlurType && BlurArea.Equals(other.BlurArea);
            }

            return BlurType == other.BlurType && BlurArea.Equals(other.BlurArea) 
                    && BlurLevel == other.BlurLevel;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((BlurEffectInfo)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (int)BlurType;
                hashCode = (hashCode * 397) ^ BlurArea.GetHashCode();
                // Level is left out for NoBlur to match Equals, so equal instances hash alike.
                if (BlurType != BlurEffectType.NoBlur)
                {
                    hashCode = (hashCode * 397) ^ BlurLevel;
                }

                return hashCode;
            }
        }
    }
}
