using System;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.ImageViewer;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Pushes each frame produced by the pipeline into the image viewer, then raises
    /// ImageUploadIsReadyCallback.
    /// </summary>
    public sealed class SynchroniousImageUploader : IDisposable
    {
        readonly ImageViewerControl _imageViewer;
        readonly FiltersPipelineController _pipelineController;

        public event EventHandler<ImageUploadEventArgs> ImageUploadIsReadyCallback;
        public SynchroniousImageUploader(ImageViewerControl imageViewer, FiltersPipelineController pipelineController)
        {
            _imageViewer = imageViewer;
            _pipelineController = pipelineController;

            _pipelineController.ImageReady += UploadBitmap;
        }

        void UploadBitmap(Bitmap bitmap)
        {
            // The handler list is captured now, on the pipeline's thread, so later subscriptions
            // do not affect a frame already queued.
            var callback = ImageUploadIsReadyCallback;
            // The actual upload runs through the viewer's BeginInvoke instead of on the pipeline's
            // thread.
            _imageViewer.BeginInvoke(new Action<ImageViewerControl>(imageViewer => UploadBitmapNow(imageViewer, bitmap, callback)));
        }

        void UploadBitmapNow(ImageViewerControl imageViewer, Bitmap bitmap, EventHandler<ImageUploadEventArgs> callback)
        {
            // Only the first buffer of the bitmap is passed, with dimensions truncated to int.
            imageViewer.SetImageNow((int)bitmap.Dimensions.Width, (int)bitmap.Dimensions.Height, bitmap.Buffers[0].Buffer);

            if (callback != null)
                callback(this, new ImageUploadEventArgs(imageViewer));
        }

        public void Dispose()
        {
            // Unsubscribing stops the pipeline from holding this object and from pushing further
            // frames to the viewer.
            _pipelineController.ImageReady -= UploadBitmap;
        }

    }
}
