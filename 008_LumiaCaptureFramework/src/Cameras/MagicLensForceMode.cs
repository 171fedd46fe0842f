namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Rich capture mode to force on the lens.
    /// </summary>
    public enum MagicLensForceMode
    {
        /// <summary>
        /// Each value forces one rich capture mode on the lens. Auto lets the lens choose and Off
        /// disables rich capture. Only the declaration order fixes the underlying numbers, so
        /// reordering changes any stored or interop value.
        /// </summary>
        MagicLens_RichModeAuto,
        MagicLens_RichModeOff,
        MagicLens_RichModeForceHDR,
        MagicLens_RichModeForceFnF,
        MagicLens_RichModeForceGoodLight,
        MagicLens_RichModeForceLowLight
    }
}
