using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.Imaging;
using Lumia.ImageViewer;
using Lumia.ImageViewer.Native;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    public class PreviewController
    {
        public static async Task ShowPreviewAsync(byte[] jpeg, Size masterImageSize, ImageViewerControl viewer, CancellationToken token)
        {
            // Renders at viewer resolution rather than the full master size.
            var previewResolution = ImageUtils.CalculateImageSizeForImageViewer(masterImageSize);
            using (var bitmap = await ImageProcessing.RenderImageToBitmap(jpeg.AsBuffer(), previewResolution, ColorMode.Bgra8888, token))
            {
                // A cancel arriving during decoding stops the upload.
                token.ThrowIfCancellationRequested();

                // Awaited inside the using block so the bitmap is not disposed before the viewer
                // takes it.
                await viewer.DoInRenderingThreadAsync(iv => UploadImage(iv, bitmap));
            }
        }

        private static void UploadImage(ImageViewerControl viewer, Bitmap bitmap)
        {
            viewer.SetBitmapNow(bitmap);
        }
    }
}
