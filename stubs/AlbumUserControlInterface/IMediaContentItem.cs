// Stand-in for the gallery library's item contract (AlbumUserControlInterface.IMediaContentItem).
using System;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// One photo or video of a gallery's list: what the gallery shows of it and the sources it
    /// reads the item's pictures from.
    /// </summary>
    public interface IMediaContentItem
    {
        string CaptionText { get; }

        DateTimeOffset CaptureTime { get; }

        DominantColorData DominantColor { get; set; }

        bool LoopVideoPlayback { get; }

        bool ShowPlayButton { get; }

        bool CaptionEditingAllowed { get; set; }

        /// <summary>
        /// Whether the item's final picture is still being made.
        /// </summary>
        bool IsProcessing { get; set; }

        /// <summary>
        /// Called when the gallery leaves the item: the sources it was given are no longer used.
        /// </summary>
        void DisposeSources();

        /// <summary>
        /// The item's animation of stills, or null when it has none.
        /// </summary>
        IMediaContentPlayableSource GetMediaContentPlayableSource();

        /// <summary>
        /// A small picture shown until the full one is read.
        /// </summary>
        IMediaContentSource GetPreviewSource();

        /// <summary>
        /// A larger version of the picture, or null when there is none.
        /// </summary>
        IMediaContentSource GetRichContentSource();

        /// <summary>
        /// The item's full picture or video, or null when it can't be shown.
        /// </summary>
        IMediaContentSource GetSource();

        /// <summary>
        /// A short clip that goes with the photo, or null.
        /// </summary>
        IRelatedVideoItem GetRelatedVideoItem();
    }
}
