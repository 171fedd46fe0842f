#region

using System;
using Lumia.ImageViewer;

#endregion

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Carries the viewer that just received a frame to handlers of the upload-ready event.
    /// </summary>
    public class ImageUploadEventArgs : EventArgs
    {
        public ImageViewerControl ImageViewer { get; private set; }

        public ImageUploadEventArgs(ImageViewerControl imageViewer)
        {
            ImageViewer = imageViewer;
        }
    }
}
