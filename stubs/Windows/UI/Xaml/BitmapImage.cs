// Stand-in for the Windows Runtime bitmap image's decoding (Windows.UI.Xaml.Media.Imaging.BitmapImage): it reads the picture's size; nothing is drawn.
using System;
using System.IO;
using System.Threading.Tasks;
using StbImageSharp;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.UI.Xaml.Media.Imaging
{
    public enum DecodePixelType
    {
        Physical,
        Logical,
    }

    public sealed partial class BitmapImage
    {
        public DecodePixelType DecodePixelType { get; set; }

        /// <summary>
        /// The height to decode at, the width following; 0 decodes at the picture's own size.
        /// </summary>
        public int DecodePixelHeight { get; set; }

        /// <summary>
        /// Takes the picture (JPEG or PNG) of the stream; data that is no picture fails.
        /// </summary>
        public IAsyncAction SetSourceAsync(IRandomAccessStream streamSource)
        {
            return Task.Run(() =>
            {
                var reader = new DataReader(streamSource.GetInputStreamAt(0));
                var data = new byte[streamSource.Size];
                reader.LoadAsync((uint)data.Length);
                reader.ReadBytes(data);
                var info = ImageInfo.FromStream(new MemoryStream(data));
                if (info == null)
                {
                    throw new ArgumentException("The stream holds no picture.");
                }
                int height = DecodePixelHeight > 0 ? DecodePixelHeight : info.Value.Height;
                PixelWidth = (int)Math.Round((double)info.Value.Width * height / info.Value.Height);
                PixelHeight = height;
            }).AsAsyncAction();
        }
    }
}
