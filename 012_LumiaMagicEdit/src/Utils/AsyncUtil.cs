using System;
using System.IO;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Lumia.MagicEdit.Utils
{
    public static class AsyncUtil
    {
        private const int HResInvalidPath = -2147024735;

        /// <summary>
        /// Blocks the calling thread until the operation finishes; an operation that needs this
        /// thread to complete never returns.
        /// </summary>
        public static TResult GetSyncResult<TResult>(this IAsyncOperation<TResult> op)
        {
            var task = op.AsTask();
            task.Wait();
            return task.Result;
        }

        /// <summary>
        /// async void: decode failures are not returned to the caller, and the setter is only
        /// called once decoding succeeds.
        /// </summary>
        public static async void InitImageSource(
            Action<ImageSource> setter,
            byte[] imageData,
            int logicalDecodePixelHeight = 0)
        {
            using (var imageDataStream = new MemoryStream(imageData))
            {
                var source = new BitmapImage();

                // The requested height is in view pixels and is converted to physical pixels, e.g.
                // 200 at scale 1.5 decodes at 300. Zero or below decodes at full size.
                if (logicalDecodePixelHeight > 0)
                {
                    source.DecodePixelType = DecodePixelType.Physical;
                    source.DecodePixelHeight =
                        (int)
                        (logicalDecodePixelHeight *
                         DisplayInformation.GetForCurrentView().RawPixelsPerViewPixel);
                }

                await source.SetSourceAsync(imageDataStream.AsRandomAccessStream());

                setter(source);
            }
        }

        public static async void InitImageSource(
            Action<ImageSource> setter,
            string path,
            int logicalDecodePixelHeight = 0)
        {
            // First try to init with a "normal" file path
            StorageFile file = null;
            try
            {
                file = await StorageFile.GetFileFromPathAsync(path);
            }
            catch (Exception ex)
            {
                // Only the invalid-path error falls back to a package URI; any other failure is
                // rethrown.
                if (ex.HResult != HResInvalidPath)
                {
                    throw;
                }
            }

            if (file == null)
            {
                // "Not a valid path", try with an application URI path
                file = await StorageFile.GetFileFromApplicationUriAsync(new Uri("ms-appx:///" + path));
            }

            var openFileStream = await file.OpenReadAsync();
            using (openFileStream)
            {
                var source = new BitmapImage();

                if (logicalDecodePixelHeight > 0)
                {
                    source.DecodePixelType = DecodePixelType.Physical;
                    source.DecodePixelHeight =
                        (int)
                        (logicalDecodePixelHeight *
                         DisplayInformation.GetForCurrentView().RawPixelsPerViewPixel);
                }

                await source.SetSourceAsync(openFileStream);
                setter(source);
            }
        }
    }
}
