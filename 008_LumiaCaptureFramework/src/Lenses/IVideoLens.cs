namespace Lumia.CaptureFramework.Lenses
{
    using System;
    using Windows.Storage;

    public interface IVideoLens : ILens
    {
        /// <summary>
        /// Passed to the camera's SetVideoCaptureSettingAsync when the lens initializes.
        /// </summary>
        int CaptureSettingId { get; set; }

        bool FrameDropEventEnabled { get; set; }

        /// <summary>
        /// Recording destination; it must be set before capture starts.
        /// </summary>
        IStorageFile File { get; set; }

        event EventHandler FileSizeThresholdEvent;
    }
}
