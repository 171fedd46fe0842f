namespace Lumia.CameraApp.ViewModels
{
    /// <summary>
    /// Used for indentifying the state of the camera roll view model.
    /// </summary>
    public enum CameraRollViewModelState
    {
        /// <summary>
        /// Unloaded is zero, so a default value means nothing is loaded.
        /// </summary>
        Unloaded = 0, 
        
        /// <summary>
        /// Resources are being prepared; Idle follows once loading finishes.
        /// </summary>
        Loading,

        /// <summary>
        /// Idle.
        /// </summary>
        Idle, 
        
        /// <summary>
        /// Photo is being retrieved.
        /// </summary>
        Retrieving,

        /// <summary>
        /// Playback is ongoing.
        /// </summary>
        Reliving,

        /// <summary>
        /// Editing.
        /// </summary>
        Editing,

        /// <summary>
        /// Sharing.
        /// </summary>
        Sharing,

        /// <summary>
        /// Deleting.
        /// </summary>
        Deleting,

        /// <summary>
        /// Unloading resources.
        /// </summary>
        Unloading
    }
}
