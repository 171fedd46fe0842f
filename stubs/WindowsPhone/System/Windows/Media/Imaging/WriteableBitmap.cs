// Stand-in for the Silverlight writeable bitmap (System.Windows.Media.Imaging.WriteableBitmap): its pixels are one int a pixel, alpha, red, green, blue from the high byte down.
namespace System.Windows.Media.Imaging
{
    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        public int[] Pixels { get; }
    }
}
