// Stand-in for the imaging library's rendering core (Lumia.Imaging): how one part of a pipeline asks another for its pixels.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging
{
    /// <summary>
    /// Every wait here goes on where the awaited work ended, on no captured context, so that a
    /// caller blocking on a rendering's task cannot hold up its own rendering.
    /// </summary>
    internal static class Rendering
    {
        public static async Task<Size> GetSizeAsync(IImageProvider provider)
        {
            return (await provider.GetInfoAsync().AsTask().ConfigureAwait(false)).ImageSize;
        }

        /// <summary>
        /// The provider's image at the given size.
        /// </summary>
        public static async Task<BgraImage> RenderAsync(IImageProvider provider, Size size)
        {
            var bitmap = new Bitmap(size, ColorMode.Bgra8888);
            await provider.GetBitmapAsync(bitmap, OutputOption.Stretch).AsTask().ConfigureAwait(false);
            return bitmap.ReadPixels();
        }

        /// <summary>
        /// The provider's image at its own size.
        /// </summary>
        public static async Task<BgraImage> RenderAsync(IImageProvider provider)
        {
            return await RenderAsync(provider, await GetSizeAsync(provider).ConfigureAwait(false)).ConfigureAwait(false);
        }

        /// <summary>
        /// Awaits an action that a callback returned; null means there was nothing to do.
        /// </summary>
        public static async Task RunAsync(IAsyncAction action)
        {
            if (action != null)
            {
                await action.AsTask().ConfigureAwait(false);
            }
        }
    }
}
