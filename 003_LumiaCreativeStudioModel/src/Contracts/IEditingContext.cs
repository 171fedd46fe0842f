using System.IO;

using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.Utils;

using Windows.Foundation;
using Windows.Storage.Streams;

using System.Threading.Tasks;
using System.Threading;

namespace Lumia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// Interface for editing context that holds the image data and edit parameters specific 
    /// to a user session of the image editor launched from Lumia App
    /// </summary>
    public interface IEditingContext
    {
        /// <summary>
        /// Gets the image fetched from the MediaLibrary or from a provided file path
        /// </summary>
        ImageInfo Photo { get; }

        /// <summary>
        /// Gets or sets the ImageAdjustParams that holds the image edit parameters for the 
        /// current user session.
        /// </summary>
        ImageAdjustParams ImageAdjust { get; set; }

        /// <summary>
        /// The region of interest as shown in the photo viewer. DoReframingAsync takes the same
        /// type.
        /// </summary>
        SinglePhotoViewerUserControl.RegionOfInterest CurrentRegionOfInterest { get; set; }

        /// <summary>
        /// Gets a value indicating if there are any user specific edit modifications to the image.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Tells whether the current image is the unedited original. This is separate from
        /// IsModified, which covers user edits in the session.
        /// </summary>
        bool IsOriginal { get; }

        /// <summary>
        /// Restores the original image. The token lets a caller abandon the restore.
        /// </summary>
        Task RevertToOriginalAsync(CancellationToken token);

        /// <summary>
        /// Writes metadata into the saved image stream. The mode says whether the save made a copy
        /// or replaced the original.
        /// </summary>
        void UpdateMetadata(Stream stream, SavingMode mode);

        /// <summary>
        /// Reloads the image parameters from the current image state.
        /// </summary>
        void RefreshImageParameters();        

        /// <summary>
        /// Writes metadata into the stream of the high-resolution file.
        /// </summary>
        void UpdateHighressMetadata(Stream stream);

        /// <summary>
        /// Set when a save must also refresh the master file, for example a high-resolution or
        /// .orig copy.
        /// </summary>
        bool IsMasterFileUpdateRequired { get; }

        /// <summary>
        /// Applies a new region of interest to the image. The token lets the caller cancel the
        /// operation.
        /// </summary>
        Task DoReframingAsync(SinglePhotoViewerUserControl.RegionOfInterest roi, CancellationToken token);
    }
}
