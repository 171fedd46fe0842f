using System.Diagnostics.CodeAnalysis;
using Windows.Media.Capture;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Models
{
    public class PreviewConnecter : IPreviewConnecter
    {
        /// <summary>
        /// The arguments are untyped; control must be a CaptureElement and source a MediaCapture,
        /// or the casts throw InvalidCastException.
        /// </summary>
        public void Connect(
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "No need to validate")]
            object control,
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "No need to validate")]
            object source)
        {
            ((CaptureElement)control).Source = (MediaCapture)source;
        }

        /// <summary>
        /// Clearing Source detaches the preview from the MediaCapture without disposing either
        /// object.
        /// </summary>
        public void Disconnect(
            [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "No need to validate")]
            object control)
        {
            ((CaptureElement)control).Source = null;
        }
    }
}
