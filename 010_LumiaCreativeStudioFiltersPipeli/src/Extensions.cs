using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    public static class Extensions
    {
        /// <summary>
        /// Runs the action on the object, if there is one.
        /// </summary>
        public static void SafeInvoke<T>(this T obj, Action<T> action) where T : class
        {
            if (obj != null)
            {
                action(obj);
            }
        }

        /// <summary>
        /// A copy of the bitmap's pixels in a bitmap of its own; null for null.
        /// </summary>
        public static Bitmap SafeClone(this Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            var clone = new Bitmap(bitmap.Dimensions, bitmap.ColorMode);
            clone.CopyDataFrom(bitmap);
            return clone;
        }

        /// <summary>
        /// A copy of the bitmap in the colour mode given; null for null.
        /// </summary>
        public static async Task<Bitmap> SafeClone(this Bitmap bitmap, ColorMode colorMode)
        {
            if (bitmap == null)
            {
                return null;
            }
            using (var source = new BitmapImageSource(bitmap))
            using (var renderer = new BitmapRenderer(source, new Bitmap(bitmap.Dimensions, colorMode)))
            {
                return await renderer.RenderAsync().AsTask().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Whether both bitmaps have the same size, colour mode and pixels.
        /// </summary>
        public static bool PixelsEqual(this Bitmap bitmap, Bitmap other)
        {
            return bitmap.Dimensions == other.Dimensions && bitmap.ColorMode == other.ColorMode &&
                   bitmap.Buffers[0].Buffer.ToArray().SequenceEqual(other.Buffers[0].Buffer.ToArray());
        }
    }
}
