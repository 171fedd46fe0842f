namespace Lumia.CreativeStudio.Model
{
    using System;
    using System.Collections.Generic;
    using Lumia.CreativeStudio.FiltersPipeline;

    /// <summary>
    /// Holds every user edit for one picture. A fresh instance is the unedited state, so IsChanged
    /// compares against a new instance, and Reset must bring every member back to the constructor's
    /// values.
    /// </summary>
    public class ImageAdjustParams
    {
        private DepthOfFieldEffectInfo _dofEffect;

        private BlurEffectInfo _blurEffect;

        public ImageAdjustParams()
        {
            this.BlurEffect = new BlurEffectInfo();
            this.DofEffect = new DepthOfFieldEffectInfo();
            this.ColorPopEffect = new ColorPopEffectInfo();
            this.RedEyesEffect = new RedEyeEffectInfo();
        }

        #region Public properties

        public float Brightness { get; set; }

        public float Shadows { get; set; }

        public float Clarity { get; set; }

        public float ColorTone { get; set; }

        public float VibranceAndDesaturation { get; set; }

        public EffectType Effect { get; set; }

        /// <summary>
        /// Plain blur and depth-of-field blur are mutually exclusive: setting an active blur clears
        /// any active depth-of-field effect. Assigning null or an inactive blur leaves the
        /// depth-of-field effect untouched.
        /// </summary>
        public BlurEffectInfo BlurEffect
        {
            get { return this._blurEffect; }
            set
            {
                this._blurEffect = value;
                if (this._blurEffect != null && this._blurEffect.BlurType != BlurEffectType.NoBlur)
                {
                    if (this._dofEffect != null)
                    {
                        if (this._dofEffect.BlurMode != DofBlurMode.Off)
                        {
                            this.ResetDofEffect();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the BlurEffect rule: an active depth-of-field effect replaces any active plain
        /// blur with a fresh, inactive one.
        /// </summary>
        public DepthOfFieldEffectInfo DofEffect
        {
            get { return this._dofEffect; }
            set
            {
                this._dofEffect = value;                
                if (this._dofEffect != null)
                {
                    if (this._dofEffect.BlurMode != DofBlurMode.Off)
                    {
                        if (this._blurEffect != null)
                        {
                            if (this._blurEffect.BlurType != BlurEffectType.NoBlur)
                            {
                                this.ResetBlur();
                            }
                        }
                    }
                }
            }
        }

        public ColorPopEffectInfo ColorPopEffect { get; set; }

        public RedEyeEffectInfo RedEyesEffect { get; set; }

        public bool AutoFix { get; set; }
        #endregion

        #region public methods

        public ImageAdjustParams Clone()
        {
            var retval = new ImageAdjustParams();
            CopyTo(retval);
            return retval;
        }

        /// <summary>
        /// Compares the effect objects through their own Equals, so none of the five effect
        /// properties may be null here or this throws.
        /// </summary>
        private bool Equals(ImageAdjustParams other)
        {
            return this.Brightness.Equals(other.Brightness) && this.Shadows.Equals(other.Shadows)
                   && this.Clarity.Equals(other.Clarity) && this.ColorTone.Equals(other.ColorTone)
                   && this.VibranceAndDesaturation.Equals(other.VibranceAndDesaturation)
                   && this.Effect == other.Effect && this.BlurEffect.Equals(other.BlurEffect)
                   && this.AutoFix.Equals(other.AutoFix) && this.DofEffect.Equals(other.DofEffect) && this.ColorPopEffect.Equals(other.ColorPopEffect) && this.RedEyesEffect.Equals(other.RedEyesEffect);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact type match is required, so an instance of a derived class never equals a base
            // instance.
            return obj.GetType() == this.GetType() && Equals((ImageAdjustParams)obj);
        }

        /// <summary>
        /// True when any value differs from a freshly built instance, so changing a constructor
        /// default also changes what counts as edited.
        /// </summary>
        public bool IsChanged()
        {
            return !this.Equals(new ImageAdjustParams());
        }

        /// <summary>
        /// ResetBlur and ResetDofEffect each assign a fresh, inactive effect, so neither triggers
        /// the other's clearing rule.
        /// </summary>
        public void Reset()
        {
            this.ResetAdjustments();
            this.ResetBlur();
            this.ResetDofEffect();
            this.ResetColorPop();
            this.ResetRedEye();
            this.Effect = EffectType.NoEffect;
            this.AutoFix = false;
        }

        public void ResetDofEffect()
        {
            this.DofEffect = new DepthOfFieldEffectInfo();
        }

        public void ResetBlur()
        {
            this.BlurEffect = new BlurEffectInfo();
        }

        /// <summary>
        /// Unlike the other resets, this resets the existing colour-pop object in place rather than
        /// replacing it.
        /// </summary>
        public void ResetColorPop()
        {
            this.ColorPopEffect.Reset();
        }

        public void ResetAdjustments()
        {
            this.Brightness = 0;
            this.Clarity = 0;
            this.ColorTone = 0;
            this.VibranceAndDesaturation = 0;
            this.Shadows = 0;
        }

        /// <summary>
        /// Depth-of-field and red-eye effects are rebuilt on the target, but blur and colour pop
        /// are copied into the target's existing objects. Colour pop is copied only when the source
        /// has a mask; otherwise the target keeps whatever colour-pop state it already had.
        /// </summary>
        public void CopyTo(ImageAdjustParams other)
        {
            other.Brightness = this.Brightness;
            other.Clarity = this.Clarity;
            other.ColorTone = this.ColorTone;
            other.VibranceAndDesaturation = this.VibranceAndDesaturation;
            other.Shadows = this.Shadows;
            other.Effect = this.Effect;
            other.AutoFix = this.AutoFix;
            this.BlurEffect.CopyTo(other.BlurEffect);
            // The segmentation mask is assigned directly, so source and target refer to the same
            // mask value.
            other.DofEffect = new DepthOfFieldEffectInfo()
                                  {
                                      BlurLevel = this.DofEffect.BlurLevel,
                                      BlurMode =
                                          this.DofEffect.BlurMode,
                                      IsModifiedSegmentationMask =
                                          this.DofEffect.IsModifiedSegmentationMask,
                                      SegmentationMask = this.DofEffect.SegmentationMask
                                  };

            other.RedEyesEffect = new RedEyeEffectInfo();
            // The red-eye area list is new, but its items are added as they are, not copied
            // individually.
            foreach (var redEyeArea in this.RedEyesEffect.SelectedAreas)
            {
                other.RedEyesEffect.SelectedAreas.Add(redEyeArea);
            }

            if (this.ColorPopEffect.HasMask)
            {
                this.ColorPopEffect.CopyTo(other.ColorPopEffect);
            }
        }

        public void ResetRedEye()
        {
            this.RedEyesEffect = new RedEyeEffectInfo();
        }

        /// <summary>
        /// Values use the invariant culture, so decimals are always written with a dot whatever the
        /// phone's locale. Some keys differ from the property names ("Colortone", "cmw", "cmh"),
        /// and a reader must use these exact strings.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            var dict = new Dictionary<string, string>();
            dict.Add("Brightness", Convert.ToString(this.Brightness, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("Shadows", Convert.ToString(this.Shadows, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("Clarity", Convert.ToString(this.Clarity, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("Colortone", Convert.ToString(this.ColorTone, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "VibranceAndDesaturation",
                Convert.ToString(this.VibranceAndDesaturation, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("Autofix", Convert.ToString(this.AutoFix, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("Effect", Convert.ToString(this.Effect, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "blurType",
                Convert.ToString(this.BlurEffect.BlurType, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "blurLevel",
                Convert.ToString(this.BlurEffect.BlurLevel, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("blurX", Convert.ToString(this.BlurEffect.BlurArea.X, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("blurY", Convert.ToString(this.BlurEffect.BlurArea.Y, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "blurWidth",
                Convert.ToString(this.BlurEffect.BlurArea.Width, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "blurHeight",
                Convert.ToString(this.BlurEffect.BlurArea.Height, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("dofLevel", Convert.ToString(this.DofEffect.BlurLevel, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "dofBlurMode",
                Convert.ToString(this.DofEffect.BlurMode, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "dofWidth",
                Convert.ToString(this.DofEffect.MaskWidth, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "dofHeight",
                Convert.ToString(this.DofEffect.MaskHeight, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "dofPitch",
                Convert.ToString(this.DofEffect.MaskPitch, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "colorPopDcKeys",
                Convert.ToString(this.ColorPopEffect.ButtonStates, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "cmw",
                Convert.ToString(this.ColorPopEffect.MaskWidth, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add(
                "cmh",
                Convert.ToString(this.ColorPopEffect.MaskHeight, System.Globalization.CultureInfo.InvariantCulture));
            dict.Add("redEyes", this.RedEyesEffect.ToString());
            return dict;
        }
        #endregion
    }
}
