// Stand-in for the Windows Runtime writeable bitmap (Windows.UI.Xaml.Media.Imaging.WriteableBitmap): its pixels are a buffer of 4 bytes a pixel, blue, green, red, alpha.
using Windows.Storage.Streams;

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            var capacity = (uint)(pixelWidth * pixelHeight * 4);
            PixelBuffer = new Buffer(capacity) { Length = capacity };
        }

        public IBuffer PixelBuffer { get; }

        /// <summary>
        /// Asks for the bitmap to be drawn again; nothing is drawn here.
        /// </summary>
        public void Invalidate()
        {
        }
    }
}
