namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Moment Capture control modes
    /// </summary>
   public enum MomentCapture
    {
        /// <summary>
        /// Captures  4K 30 FPS Video
        /// </summary>
        Video = 2,
        /// <summary>
        /// Default Moment Capture Mode
        /// </summary>
        Photo = 0,
        /// <summary>
        /// Photo is zero and the default; these numbers must stay stable.
        /// </summary>
        Burst = 1
    }
}
