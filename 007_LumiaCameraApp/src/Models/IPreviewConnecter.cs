namespace Lumia.CameraApp.Models
{
    public interface IPreviewConnecter
    {
        /// <summary>
        /// Attaches a preview source to a control; Disconnect detaches it.
        /// </summary>
        void Connect(object control, object source);

        void Disconnect(object control);
    }
}
