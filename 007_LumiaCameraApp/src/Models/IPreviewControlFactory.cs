using Windows.Foundation;

namespace Lumia.CameraApp.Models
{
    public interface IPreviewControlFactory
    {
        /// <summary>
        /// Flip set true mirrors the preview, as used for a front camera.
        /// </summary>
        object CreatePreviewControl(Size previewSize, Size viewSize, bool flip);
    }
}
