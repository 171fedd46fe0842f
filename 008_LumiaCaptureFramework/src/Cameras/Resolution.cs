using System;
using Windows.Foundation;

namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Resolution of video, images etc.
    /// </summary>
    public struct Resolution
    {
        /// <summary>
        /// Defines common resolution aspect ratios that are supported.
        /// </summary>
        public enum Ratio
        {
            Ratio4By3,      // Ratio 4:3
            Ratio16By9,     // Ratio 16:9
        };

        /// <summary>
        /// 1280 x 720 resolution. Aspect ratio is 16:9 = 1.77778
        /// </summary>
        public static readonly Resolution HD720p = new Resolution(1280, 720);      

        /// <summary>
        /// 1920 x 1080 resolution. Aspect ratio is 16:9 = 1.77778
        /// </summary>
        public static readonly Resolution HD1080p = new Resolution(1920, 1080);

        /// <summary>
        /// 3840 x 2160 resolution. Aspect ratio is 16:9 = 1.77778
        /// </summary>
        public static readonly Resolution UHD2160p = new Resolution(3840, 2160);

        /// <summary>
        /// 2592 x 1936 resolution. Aspect ratio is 4:3 = 1.33333
        /// </summary>
        public static readonly Resolution Low4By3PhotoResolution = new Resolution(2592, 1936);

        /// <summary>
        /// 3072 x 1728 resolution. Aspect ratio is 16:9 = 1.77778
        /// </summary>
        public static readonly Resolution Low16By9PhotoResolution = new Resolution(3072, 1728);

        /// <summary>
        /// Width and height are taken as given; no aspect ratio or range check is made.
        /// </summary>
        public Resolution(uint width, uint height) : this() {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// The cast drops any fractional part of the Size dimensions, so 1279.9 becomes 1279.
        /// </summary>
        public Resolution(Size size) : this() {
            Width = (uint)size.Width;
            Height = (uint)size.Height;
        }

        /// <summary>
        /// Horizontal pixel width.
        /// </summary>
        public uint Width { get; set; }

        /// <summary>
        /// Vertical pixel height.
        /// </summary>
        public uint Height { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj) {
            // Only another Resolution with the same width and height is equal; a boxed value of
            // any other type gives false.
            if (obj is Resolution) {
                Resolution res = (Resolution)obj;
                return res.Width == Width && res.Height == Height;
            }
            return false;
        }

        /// <inheritdoc />
        public override int GetHashCode() {
            // Same packing as FrameRate: width in the high 16 bits plus height's low 16 bits, so
            // 1280x720 hashes to (1280 << 16) + 720 = 83886800.
            return ((int)Width << 16) + ((int)Height & 0xffff);
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="r1">The r1.</param>
        /// <param name="r2">The r2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(Resolution r1, Resolution r2) {
            return (r1.Equals(r2));
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="r1">The r1.</param>
        /// <param name="r2">The r2.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(Resolution r1, Resolution r2) {
            return !(r1.Equals(r2));
        }
    }
}
