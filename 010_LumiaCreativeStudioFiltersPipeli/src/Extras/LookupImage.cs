using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.FiltersPipeline.Extras
{
    /// <summary>
    /// An image file that ships with the program (a vignette, a lookup table), read at the size
    /// asked for. Its path is relative to the program's folder, with '\' between the parts.
    /// </summary>
    public class LookupImage
    {
        private readonly string _path;

        public LookupImage(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The image, scaled to the size.
        /// </summary>
        public async Task<IImageProvider> GetAsync(Size size)
        {
            var path = Path.Combine(AppContext.BaseDirectory, _path.Replace('\\', Path.DirectorySeparatorChar));
            var data = await File.ReadAllBytesAsync(path).ConfigureAwait(false);
            using (var source = new BufferImageSource(data.AsBuffer()))
            using (var renderer = new BitmapRenderer(source, new Bitmap(size, ColorMode.Bgra8888)))
            {
                return new BitmapImageSource(await renderer.RenderAsync().AsTask().ConfigureAwait(false));
            }
        }
    }
}
