namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// A list (collection) of camera roll items.
    /// </summary>
    /// <remarks>This is a helper interface that can be used as extension from IMediaContentList.</remarks>
    public interface ICameraRollItemList : AlbumUserControlInterface.IMediaContentList
    {
        /// <summary>
        /// Supplies temporary image paths for burst rich capture items.
        /// </summary>
        void SetBarcTempImagePaths(string[] paths);
    }
}
