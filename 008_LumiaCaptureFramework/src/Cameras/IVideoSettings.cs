namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Resolution and FrameRate combination
    /// </summary>
    public interface IVideoSettings
    {
        /// <summary>
        /// Resolution for video capture
        /// </summary>
        Resolution Resolution { get; }

        /// <summary>
        /// FrameRate for video capture
        /// </summary>
        FrameRate FrameRate { get; }

        /// <summary>
        /// Native presentation of the video studio profile. Does not exist in other platform.
        /// </summary>
        object NativeProperties { get; }
    }
}
