using System;

namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Frame rate
    /// </summary>
    public struct FrameRate
    {
        /// <summary>
        /// A zero denominator is stored as 1, so FPS is the numerator itself; FPS is the ratio
        /// rounded half up, e.g. 30000/1001 gives (30000 + 500) / 1001 = 30.
        /// </summary>
        public FrameRate(uint numerator, uint denominator) : this() {
            Numerator = numerator;
            Denominator = denominator == 0 ? 1 : denominator;
            FPS = (Numerator + (Denominator >> 1)) / Denominator;
        }

        /// <summary>
        /// Whole-number rate, stored as fps/1 so it compares equal to FrameRate(fps, 1).
        /// </summary>
        public FrameRate(uint fps) : this() {
            Numerator = fps;
            Denominator = 1;
            FPS = fps;
        }

        /// <summary>
        /// How many frames per second.
        /// </summary>
        public uint FPS { get; set; }

        /// <summary>
        /// Gets or sets the numerator.
        /// </summary>
        /// <value>
        /// The numerator.
        /// </value>
        public uint Numerator { get; set; }

        /// <summary>
        /// Gets or sets the denominator.
        /// </summary>
        /// <value>
        /// The denominator.
        /// </value>
        public uint Denominator { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj) {
            // Equality compares the stored fraction, not FPS, so 60/2 and 30/1 are unequal even
            // though both have FPS 30.
            if (obj is FrameRate) {
                FrameRate frame = (FrameRate) obj;
                return frame.Numerator == Numerator && frame.Denominator == Denominator;
            }
            return false;
        }

        /// <inheritdoc />
        public override int GetHashCode() {
            // Numerator fills the high 16 bits and the denominator's low 16 bits are added; values
            // above 65535 overlap and only make collisions more likely, which equality still
            // resolves.
            return ((int)Numerator << 16) + ((int)Denominator & 0xffff);
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="r1">The r1.</param>
        /// <param name="r2">The r2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(FrameRate r1, FrameRate r2) {
                return (r1.Equals(r2));
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="r1">The r1.</param>
        /// <param name="r2">The r2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(FrameRate r1, FrameRate r2) {
            return !(r1.Equals(r2));
        }
    }
}
