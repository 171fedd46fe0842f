namespace Lumia.Metadata
{
    /// <summary>
    /// Key names and the version string written into image metadata; renaming any of them breaks
    /// reading settings already stored in existing files.
    /// </summary>
    public class MetadataKeys
    {
        /// <summary>
        /// Stored with every edit through AddVersion, so readers can tell which layout of keys a
        /// file was saved with.
        /// </summary>
        public const string VERSION = "2";
        public const string BRIGHTNESS_KEY = "Brightness";
        public const string SHADOWS_KEY = "Shadows";
        public const string CLARITY_KEY = "Clarity";
        public const string COLORTONE_KEY = "Colortone";
        public const string VIBRANCE_AND_DESATURATION_KEY = "VibranceAndDesaturation";
        public const string EFFECT_KEY = "Effect";
        public const string AUTOFIX_KEY = "Autofix";
        public const string BLUR_TYPE_KEY = "blurType";
        public const string BLUR_LEVEL_KEY = "blurLevel";
        public const string BLUR_AREA_KEY = "blurArea";
        public const string BLUR_X_KEY = "blurX";
        public const string BLUR_Y_KEY = "blurY";
        public const string BLUR_WIDTH_KEY = "blurWidth";
        public const string BLUR_HEIGHT_KEY = "blurHeight";
        /// <summary>
        /// Ends in a NUL character, so the header includes a terminating zero byte; dropping it
        /// changes the header length and content.
        /// </summary>
        public const string DOF_HEADER = "MCS.v1\0";
        public const string DOF_LEVEL_KEY = "dofLevel"; 
        public const string DOF_SEGMENTATION_MASK_PATH = "dofSegmentationMaskPath";
        public const string DOF_BLUR_MODE = "dofBlurMode";
        public const string DOF_WIDTH = "dofWidth";
        public const string DOF_HEIGHT = "dofHeight";
        public const string DOF_PITCH = "dofPitch";
        public const string DOF_MASK = "dofMask";
        public const string ROI_ANGLE = "roiAngle";
        public const string ROI_CENTER_X = "roiCenterX";
        public const string ROI_CENTER_Y = "roiCenterY";
        public const string ROI_WIDTH = "roiWidth";
        public const string ROI_HEIGHT = "roiHeight";
        /// <summary>
        /// The colour pop width and height keys are abbreviated, so they do not follow the naming
        /// pattern of the other keys.
        /// </summary>
        public const string COLORPOP_KEYS = "colorPopDcKeys";
        public const string COLORPOP_WIDTH = "cmw";
        public const string COLORPOP_HEIGHT = "cmh";
        public const string COLORPOP_HEADER = "colorpopData";
        public const string RED_EYES_KEY = "redEyes";
    }
}
