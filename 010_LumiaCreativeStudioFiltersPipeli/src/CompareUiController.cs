using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;
using Lumia.Imaging;
using Lumia.ImageViewer;
using Lumia.ImageViewer.Native;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    public static class CompareUiController
    {
        public static async Task ShowOriginalImageAsync(ImageViewerControl imageViewer, IBuffer jpegBuffer, Size imageSize, CancellationToken cancellationToken)
        {
            // The bitmap, source and renderer are disposed when the block ends, so the viewer
            // upload must finish inside it.
            using (var target = new Bitmap(imageSize, ColorMode.Bgra8888))
            using (var jpegSource = new BufferImageSource(jpegBuffer))
            using (var renderer = new BitmapRenderer(jpegSource) { Bitmap = target })
            {
                await renderer.RenderAsync().AsTask(cancellationToken);

                // A cancel arriving after rendering finished still stops the image from being
                // shown.
                cancellationToken.ThrowIfCancellationRequested();

                // Viewer layer calls are made only on its rendering thread; the awaited call keeps
                // the bitmap alive until upload ends.
                await imageViewer.DoInRenderingThreadAsync(iv => UploadAndShowBackgroundLayer(iv, target));
            }
        }

        /// <summary>
        /// Raised with a null sender, since the class is static.
        /// </summary>
        public static event EventHandler OnHidingCompleted;

        public static async Task HideOriginalImageAsync(ImageViewerControl imageViewer)
        {
            // Clearing the base filter layer brings back whatever the viewer shows by default.
            await imageViewer.DoInRenderingThreadAsync(ShowDefaultLayer);

            FireHidingCompleted();
        }

        private static void FireHidingCompleted()
        {
            // Subscribers are optional; raising with no handler would throw.
            if (OnHidingCompleted != null)
            {
                OnHidingCompleted(null, EventArgs.Empty);
            }
        }

        private static void UploadAndShowBackgroundLayer(ImageViewerControl imageViewer, Bitmap image)
        {
            imageViewer.SetBitmapNow(image, Layer.BaseFilter);
            imageViewer.ShowNow(Layer.BaseFilter);
        }

        private static void ShowDefaultLayer(ImageViewerControl imageViewer)
        {
            imageViewer.ClearNow(Layer.BaseFilter);
        }
    }
}
