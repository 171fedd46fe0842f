// Stand-in for the imaging library's rendering core (Lumia.Imaging): how one part of a pipeline asks another for its pixels.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging
{
    internal static class Rendering
    {
        public static async Task<Size> GetSizeAsync(IImageProvider provider)
        {
            return (await provider.GetInfoAsync()).ImageSize;
        }

        /// <summary>
        /// The provider's image at the given size.
        /// </summary>
        public static async Task<BgraImage> RenderAsync(IImageProvider provider, Size size)
        {
            var bitmap = new Bitmap(size, ColorMode.Bgra8888);
            await provider.GetBitmapAsync(bitmap, OutputOption.Stretch);
            return bitmap.ReadPixels();
        }

        /// <summary>
        /// Awaits an action that a callback returned; null means there was nothing to do.
        /// </summary>
        public static async Task RunAsync(IAsyncAction action)
        {
            if (action != null)
            {
                await action;
            }
        }
    }
}
