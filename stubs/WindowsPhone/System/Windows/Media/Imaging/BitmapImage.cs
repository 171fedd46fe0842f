// Stand-in for the Silverlight bitmap image's decoding (System.Windows.Media.Imaging.BitmapImage): it reads the picture's size; nothing is drawn.
using System.IO;
using StbImageSharp;

namespace System.Windows.Media.Imaging
{
    public sealed partial class BitmapImage
    {
        /// <summary>
        /// Takes the picture (JPEG or PNG) of the stream; data that is no picture fails.
        /// </summary>
        public void SetSource(Stream streamSource)
        {
            var info = ImageInfo.FromStream(streamSource);
            if (info == null)
            {
                throw new ArgumentException("The stream holds no picture.");
            }
            PixelWidth = info.Value.Width;
            PixelHeight = info.Value.Height;
        }
    }
}
