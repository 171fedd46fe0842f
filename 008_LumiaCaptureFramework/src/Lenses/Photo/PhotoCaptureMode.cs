namespace Lumia.CaptureFramework.Lenses.Photo
{
    /// <summary>
    /// Photo capture mode for dual photo lens.
    /// </summary>
    public enum PhotoCaptureMode
    {
        /// <summary>
        /// Values with Dng also produce raw data, and values with HighRes or FullRes produce a
        /// full-size image. The numeric values follow declaration order.
        /// </summary>
        LowRes,
        LowResAndHighRes,
        LowResAndDng,
        FullRes,
        FullResAndDng
    }
}
