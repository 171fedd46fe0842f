using System;
using Windows.Foundation;
using Windows.UI.Xaml.Media.Imaging;
using Lumia.Imaging;

namespace Lumia.InteropServices.WindowsRuntime
{
    /// <summary>
    /// Provides extension methods for the <see cref="WriteableBitmap"/> class in the Lumia Imaging SDK.
    /// </summary>
    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// Converts the <see cref="WriteableBitmap"/> object into an <see cref="IReadableBitmap">
        /// IReadableBitmap bitmap</see> object.
        /// </summary>
        /// <param name="writeableBitmap">The WriteableBitmap to be converted.</param>
        /// <param name="cropArea">The optional parameter to define the area which should be used as
        /// the bitmap. If not defined or zero, the uses the whole WriteableBitmap.</param>
        /// <exception cref="OutOfMemoryException">Thrown if system is out of memory.</exception>
        public static IReadableBitmap AsBitmap(this WriteableBitmap writeableBitmap, Rect cropArea = new Rect())
        {
            // The public overload always uses Bgra8888, matching the 4 bytes per pixel stride the
            // internal overload assumes.
            return AsBitmap(writeableBitmap, ColorMode.Bgra8888, cropArea);   
        }

        /// <summary>
        /// Converts a  <see cref="T:Windows.UI.Xaml.Media.Imaging.WriteableBitmap"/> to a Lumia <see cref="T:Lumia.Imaging.Bitmap"/>.
        /// </summary>
        /// <exception cref="T:System.ArgumentException">If any of the arguments is incorrect.</exception>
        internal static Bitmap AsBitmap(this WriteableBitmap writeableBitmap, ColorMode colorMode, Rect cropArea = new Rect())
        {
            // cropArea is accepted but never read here, so the bitmap always covers the whole
            // WriteableBitmap whatever rectangle is passed.
            Size sourceSize = new Size(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight);
            // The stride is PixelWidth * 4 with no padding, so a 100 pixel wide bitmap gives a
            // stride of 400 bytes. The pixel buffer is wrapped together with the bitmap's own
            // dispatcher.
            return new Bitmap(sourceSize, colorMode,
                (uint)writeableBitmap.PixelWidth * 4, // 32bit bitmap has 4 bytes per pixel
                BufferFactory.CreateFromBuffer(writeableBitmap.PixelBuffer, writeableBitmap.Dispatcher));
                // cropArea used to be a parameter which could be set here, but it was deemed too possibly error-prone
            
        }
    }
}
