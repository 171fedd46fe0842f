using System;
using System.Collections.Generic;
using System.Linq;
using Lumia.CreativeStudio.ImagingSDK.Extensions.Native;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Holds the color-pop edit state: the blend mask, the dominant colors picked, and the flags
    /// that tell how the mask was made.
    /// </summary>
    public class ColorPopEffectInfo
    {
        private Bitmap _blendMask;
        public bool IsFlooded { get; set; }
        public bool IsManuallyEdited { get; set; }
        public byte ButtonStates { get; set; }

        public Bitmap BlendMask { get { return _blendMask; } }
        public bool IsDominantColorSelected { get { return EnabledDominantColors != null && EnabledDominantColors.Count > 0; } }
        public HashSet<HsvColor> EnabledDominantColors { get; set; }
        public Bitmap BwImage { get; internal set; }

        public bool HasMask { get { return BlendMask != null; } }

        public int MaskWidth { get { return BlendMask != null ? (int)BlendMask.Dimensions.Width : 0; } }
        public int MaskHeight { get { return BlendMask != null ? (int)BlendMask.Dimensions.Height : 0; } }

        public ColorPopEffectInfo()
        {
            EnabledDominantColors = new HashSet<HsvColor>();
        }

        /// <summary>
        /// Only Reset disposes the mask. SetMask and RemoveMask just drop the reference, so the
        /// caller keeps ownership of the bitmap they pass in or take out.
        /// </summary>
        public void Reset()
        {
            ResetEnabledColors();
            IsFlooded = false;
            IsManuallyEdited = false;
            Utils.SafeDisposeAndNull(ref _blendMask);
        }

        public void SetMask(Bitmap bitmap)
        {
            _blendMask = bitmap;
        }

        public void RemoveMask()
        {
            _blendMask = null;
        }

        public void SetMaskFromFlooding(Bitmap bitmap)
        {
            IsFlooded = true;
            SetMask(bitmap);
        }

        public void SetMaskFromManualEdit(Bitmap bitmap)
        {
            IsManuallyEdited = true;
            SetMask(bitmap);
        }

        public byte[] GetMaskData()
        {
            if (BlendMask == null)
                return null;

            // The mask buffer may carry row padding. It is repacked to MaskWidth × MaskHeight
            // bytes, for example 640 × 480 gives 307200.
            return BufferExtensions.UnPitchedBuffer(BlendMask.Buffers[0], MaskWidth, MaskHeight);
        }
        /// <summary>
        /// A fresh set is assigned rather than cleared, so a set handed out earlier by CopyTo or
        /// the getter is not changed.
        /// </summary>
        public void ResetEnabledColors()
        {
            EnabledDominantColors = new HashSet<HsvColor>();
            ButtonStates = 0x00;
        }


        /// <summary>
        /// The mask and black-and-white image are cloned, so the copy owns its own bitmaps and
        /// resetting one instance leaves the other intact.
        /// </summary>
        public void CopyTo(ColorPopEffectInfo other)
        {
            other.ButtonStates = ButtonStates;
            other.EnabledDominantColors = new HashSet<HsvColor>(EnabledDominantColors);
            other.IsFlooded = IsFlooded;
            other.IsManuallyEdited = IsManuallyEdited;
            other.SetMask(BlendMask.SafeClone());
            other.BwImage = BwImage.SafeClone();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ColorPopEffectInfo)obj);
        }

        /// <summary>
        /// Only the mask pixels and the enabled colors are compared; the flags, ButtonStates and
        /// BwImage are ignored. The enabled colors are compared as sets, so two sets holding the
        /// same colors count as equal whatever their order.
        /// </summary>
        protected bool Equals(ColorPopEffectInfo other)
        {
            var maskEquals = HasMask
                           ? other.HasMask && BlendMask.PixelsEqual(other.BlendMask)
                           : !other.HasMask;
            return maskEquals && EnabledDominantColors.SetEquals(other.EnabledDominantColors);
        }
    }
}
