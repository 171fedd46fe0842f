namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// An extended interface for camera roll's burst rich recording items.
    /// </summary>
    public interface ICameraRollBarcItem : ICameraRollItem
    {
        /// <summary>
        /// Marks the burst item as ready once its content is available.
        /// </summary>
        void SetReady();
    }
}
