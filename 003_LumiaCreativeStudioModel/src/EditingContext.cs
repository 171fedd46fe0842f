using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;
using Lumia.CreativeStudio.Model.Contracts;
using Lumia.Metadata;
using Windows.Foundation;

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// An Editing context.
    /// </summary>
    public class EditingContext : IEditingContext
    {
        /// <summary>
        /// Gets the photo.
        /// </summary>
        public ImageInfo Photo { get; private set; }

        /// <summary>
        /// Get or set the current region of interest.
        /// </summary>
        public SinglePhotoViewerUserControl.RegionOfInterest CurrentRegionOfInterest { get; set; }

        /// <summary>
        /// Get or set the image adjust params when reframing.
        /// </summary>
        public ImageAdjustParams ImageAdjust { get; set; }

        /// <summary>
        /// Gets a value indicating whether this editing context is modified or not.
        /// </summary>
        public bool IsModified
        {
            // Modified is measured against the last stored state (Roi and StoredParams), not
            // against the untouched original.
            get { return IsReframed || !this.ImageAdjust.Equals(this.Photo.StoredParams); }
        }

        /// <summary>
        ///  Gets a value indicating whether this instance is original image.
        /// </summary>
        public bool IsOriginal
        {
            // Original is measured against the camera-original region and unchanged adjustments,
            // which can differ from the stored state.
            get { return this.CurrentRegionOfInterest.AlmostEquals(this.Photo.OriginalRegionOfInterest) && !this.ImageAdjust.IsChanged(); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance needs master file update.
        /// </summary>
        public bool IsMasterFileUpdateRequired
        {
            // Only a DotOrig master that was purely reframed needs its master file rewritten.
            get { return this.Photo.MasterfileType == MasterFileType.DotOrig && this.IsOnlyReframed; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is only reframed.
        /// </summary>
        public bool IsOnlyReframed
        {
            get { return this.IsReframed && !this.ImageAdjust.IsChanged(); }
        }

        /// <summary>
        /// Region comparison is approximate, so tiny float drift does not count as a reframe.
        /// </summary>
        private bool IsReframed { get { return !this.CurrentRegionOfInterest.AlmostEquals(this.Photo.Roi); } }

        /// <summary>
        /// Creates new editing context.
        /// </summary>
        public EditingContext([NotNull] ImageInfo photo)
        {
            this.Photo = photo;
            // A clone is taken so edits do not alter StoredParams until RefreshImageParameters
            // commits them.
            this.ImageAdjust = this.Photo.StoredParams.Clone();

            this.CurrentRegionOfInterest = this.Photo.Roi;
        }

        /// <summary>
        /// Updates the metadata of the specified stream.
        /// </summary>
        /// <param name="stream">The steam with new data.</param>
        /// <param name="mode">The saving mode</param>
        public void UpdateMetadata([NotNull]Stream stream, SavingMode mode)
        {
            if (this.Photo.IsLocalImage)
            {
                if (mode == SavingMode.Replace)
                {
                    // A replacing save of a local image embeds adjustments, both regions and the
                    // edit-detection mode; every other case copies only the existing image
                    // metadata.
                    MetadataService.AddMetadataToImageDataWithAdjustments(
                        stream,
                        this.Photo.ImageData,
                        ImageAdjust.ToDictionary(),
                        this.CurrentRegionOfInterest.ToStoredRoi(),
                        this.Photo.OriginalRegionOfInterest.ToStoredRoi(),
                        this.GetGenerateEditDetectMode());
                }
                else
                {
                    MetadataService.AddMetadataToImageData(stream, this.Photo.ImageData);
                }
            }
            else
            {
                MetadataService.AddMetadataToImageData(stream, this.Photo.ImageData);
            }
        }

        /// <summary>
        /// Updates the highress metadata (current region of interest) of the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void UpdateHighressMetadata([NotNull] Stream stream)
        {
            MetadataService.UpdateHighressRoi(
                this.Photo.MasterImageData,
                stream,
                this.CurrentRegionOfInterest.ToStoredRoi());
        }

        /// <summary>
        /// Reverts all edits asynchronously.
        /// </summary>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The awaiter.</returns>
        public async Task RevertToOriginalAsync(CancellationToken token)
        {
            // Reframing runs first so that a cancellation leaves the adjustments unreset.
            await this.DoReframingAsync(this.Photo.OriginalRegionOfInterest, token);
            ImageAdjust.Reset();
        }

        /// <summary>
        /// Do reframing asynchronously.
        /// </summary>
        /// <param name="roi">The roi.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>The awaiter.</returns>
        public async Task DoReframingAsync(SinglePhotoViewerUserControl.RegionOfInterest roi, CancellationToken token)
        {
            // Every size and angle is derived from the master image, so reframes always start from
            // full resolution rather than the current edited image.
            var outputSize = ImageProcessing.GetReframingOutputSize(roi.Size, this.Photo.MasterImageSize);
            token.ThrowIfCancellationRequested();

            // The crop computation writes the rotation center back through this variable.
            var center = default(Point);
            var rect = ImageProcessing.GetCropRect(roi.Angle, roi.Center, roi.Size, this.Photo.MasterImageSize, out center);
            token.ThrowIfCancellationRequested();

            var angle = ImageProcessing.GetRotationDegrees(roi.Angle);
            token.ThrowIfCancellationRequested();

            var result = await ImageProcessing.ReframeFileAsync(
                angle,
                rect,
                outputSize,
                this.Photo.MasterImageData,
                center,
                token).ConfigureAwait(false);

            // Checked again after the async work so a cancelled reframe never replaces ImageData
            // or the current region.
            token.ThrowIfCancellationRequested();
            // ImageData, ImageSize and CurrentRegionOfInterest are updated together so they stay
            // consistent; ConfigureAwait(false) means this may run off the UI thread.
            this.Photo.ImageData = result.ToArray();
            this.Photo.ImageSize = outputSize;

            this.CurrentRegionOfInterest = roi;
        }

        /// <summary>
        /// Refreshes the image parameters.
        /// </summary>
        public void RefreshImageParameters()
        {
            // Commits the session: afterwards IsModified is false until further edits.
            this.Photo.StoredParams = ImageAdjust.Clone();
            this.Photo.Roi = this.CurrentRegionOfInterest;
        }

        private GenerateEditDetectionMode GetGenerateEditDetectMode()
        {
            switch (this.Photo.MasterfileType)
            {
                case MasterFileType.DotOrig:
                    {
                        // An existing edit-detection record keeps being maintained, whatever the
                        // sibling files are.
                        if (MetadataService.GetMetadata().ContainsEditDetection)
                        {
                            goto case MasterFileType.Highress;
                        }

                        var folder = Path.GetDirectoryName(this.Photo.ImagePath);
                        var name = Path.GetFileNameWithoutExtension(this.Photo.ImageName);

                        // Looks at sibling files that share the base name, such as "name.orig" and
                        // "name.jpg".
                        var files = Directory.GetFiles(folder, $"{name}.*");
                        if (files != null)
                        {
                            // search for any non orig or jpg
                            if (files.Any(x => !x.EndsWith(".orig") && !x.EndsWith(".jpg")))
                            {
                                goto case MasterFileType.Highress;
                            }
                        }

                        return GenerateEditDetectionMode.None;
                    }

                case MasterFileType.None:
                    if (MetadataService.GetMetadata().ContainsEditDetection)
                    {
                        goto case MasterFileType.Highress;
                    }

                    return GenerateEditDetectionMode.None;

                case MasterFileType.Highress:

                    // Checked before IsOnlyReframed, so a change back to the original region with
                    // no adjustments reports Original even where the stored region differs.
                    if (this.IsOriginal)
                    {
                        return GenerateEditDetectionMode.Original;
                    }

                    if (this.IsOnlyReframed)
                    {
                        return GenerateEditDetectionMode.Reframed;
                    }

                    return GenerateEditDetectionMode.Edited;
                default:
                    return GenerateEditDetectionMode.None;
            }
        }
    }
}
