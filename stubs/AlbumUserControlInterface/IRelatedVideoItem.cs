// Stand-in for the gallery library's related clip contract (AlbumUserControlInterface.IRelatedVideoItem).
namespace AlbumUserControlInterface
{
    /// <summary>
    /// A short clip that goes with a photo, and the picture shown before it plays.
    /// </summary>
    public interface IRelatedVideoItem
    {
        IMediaContentSource GetVideoSource();

        /// <summary>
        /// The picture shown before the clip plays, or null.
        /// </summary>
        IMediaContentSource GetVideoPreviewSource();

        bool UseFlash();
    }
}
