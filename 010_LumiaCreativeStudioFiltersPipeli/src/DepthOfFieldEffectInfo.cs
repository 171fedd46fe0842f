using System;
using System.Windows.Media.Imaging;
using Lumia.CreativeStudio.ImagingSDK.Extensions.Native;
using Lumia.Imaging;
using Windows.Storage.Streams;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Depth-of-field edit state: the segmentation mask, the blur mode and level, and the scribbles
    /// used to build the mask.
    /// </summary>
    public class DepthOfFieldEffectInfo
    {
        /// <summary>
        /// This stores the scribbles used to create the segmentation mask
        /// </summary>
        public WriteableBitmap Scribbles { get; set; }

        /// <summary>
        /// The effect counts as active only when a mask exists and the blur is not Off.
        /// </summary>
        public bool IsActive { get { return HasMask && BlurMode != DofBlurMode.Off; } }

        /// <summary>
        /// In what mode should the blur be when the effect is active.
        /// </summary>
        public DofBlurMode BlurMode { get; set; }

        /// <summary>
        /// The blur level of the depth of field effect.
        /// </summary>
        public uint BlurLevel { get; set; }

        /// <summary>
        /// True if the mask is modified with brush tool
        /// </summary>
        public bool IsModifiedSegmentationMask { get; set; }

        public WriteableBitmap EditingMask { get; set; }

        /// <summary>
        /// The width of the segmentation mask used with the effect.
        /// </summary>
        public uint MaskWidth { get { return SegmentationMask != null ? (uint)SegmentationMask.Dimensions.Width : 0; } }

        /// <summary>
        /// Height of the segmentation mask used with the effect.
        /// </summary>
        public uint MaskHeight { get { return SegmentationMask != null ? (uint)SegmentationMask.Dimensions.Height : 0; } }

        /// <summary>
        /// Pitch/stride of the segmentation mask used with the effect.
        /// </summary>
        public uint MaskPitch { get { return SegmentationMask != null ? (uint)SegmentationMask.Dimensions.Width : 0; } }
        /// <summary>
        /// MaskPitch returns the width, so the mask rows are treated as having no padding beyond
        /// the width.
        /// </summary>
        public bool HasMask { get { return SegmentationMask != null; } }

        public byte[] GetMaskData()
        {
            if (SegmentationMask == null)
                return null;

            // The mask data is repacked to width × height bytes with any row padding removed.
            return BufferExtensions.UnPitchedBuffer(SegmentationMask.Buffers[0], (int)MaskWidth, (int)MaskHeight);
        }

        /// <summary>
        /// The segmentation mask is a bitmap that defines which parts of the image should be classified as foreground and background
        /// </summary>
        public Bitmap SegmentationMask { get; set; }

        /// <summary>
        /// The raw segmentation mask data
        /// </summary>
        public IBuffer SegmentationMaskData { get { return SegmentationMask.Buffers[0].Buffer; } }

        /// <summary>
        /// Sets the current segmentation mask data to be used in next DoF pipeline.
        /// </summary>
        /// <param name="mask">The segmentation mask data</param>
        public void AddMaskData(Bitmap mask)
        {
            // Setting a mask always marks it as modified. The caller's bitmap is stored by
            // reference, not copied.
            SegmentationMask = mask;
            IsModifiedSegmentationMask = true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as DepthOfFieldEffectInfo);
        }

        public bool Equals(DepthOfFieldEffectInfo obj)
        {
            if (obj == null)
                return false;

            if (IsModifiedSegmentationMask != obj.IsModifiedSegmentationMask)
                return false;

            if (BlurLevel != obj.BlurLevel)
                return false;

            if (BlurMode != obj.BlurMode)
                return false;

            // Masks are compared by reference, not by pixels, so equal but separate bitmaps make
            // the instances unequal.
            if (SegmentationMask != obj.SegmentationMask)
                return false;

            return true;
        }
    }
}
