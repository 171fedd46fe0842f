namespace Lumia.CameraApp.ViewModels
{
    /// <summary>
    /// Used for identifying the camera roll item contents.
    /// </summary>
    public enum CameraRollItemType
    {
        /// <summary>
        /// Image.
        /// </summary>
        Image,

        /// <summary>
        /// Video.
        /// </summary>
        Video,

        /// <summary>
        /// Cinemagraph.
        /// </summary>
        Cinemagraph,
        /// <summary>
        /// Rich.
        /// </summary>
        Rich
    }
}
