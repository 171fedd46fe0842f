using System;
using System.Linq;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// An extended media content item for camera roll item.
    /// </summary>
    /// <remarks>This is a helper interface that can be used as extension from IMediaContentItem.</remarks>
    public interface ICameraRollItem : AlbumUserControlInterface.IMediaContentItem
    {
        /// <summary>
        /// This event should be fired when the item is going to be destroyed.
        /// </summary>
        event EventHandler Released;

        /// <summary>
        /// Raised when the item's content or metadata changes.
        /// </summary>
        event EventHandler Updated;

        /// <summary>
        /// File path to the photo or video file.
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Temporary path used while the final file is not yet ready.
        /// </summary>
        string TempPath { get; }

        /// <summary>
        /// Mime type for the photo or video file.
        /// </summary>
        string MimeType { get; }

        /// <summary>
        /// Id of the product that created the item.
        /// </summary>
        Guid ProductId { get; }

        /// <summary>
        /// Unique id of the item, also passed when launching another camera app.
        /// </summary>
        Guid UniqueId { get; }
    }
}
