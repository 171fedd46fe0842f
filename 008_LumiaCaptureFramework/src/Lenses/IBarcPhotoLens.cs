namespace Lumia.CaptureFramework.Lenses
{
    using System;
    using Windows.Foundation;

    /// <summary>
    /// A photo lens whose captures move through a slot, saved under the file names configured here.
    /// </summary>
    public interface IBarcPhotoLens : IPhotoLens
    {
        event EventHandler CaptureSlotStatusChanged;
        /// <summary>
        /// Raised with a string naming the saved temporary image.
        /// </summary>
        event EventHandler<string> TempImageSaved;

        Size LowResImageSize { get; set; }

        string CameraRollPath { get; set; }

        string TempImageFileName { get; set; }

        string LowResImageFileName { get; set; }

        string HighResImageFileName { get; set; }

        string RawImageFileName { get; set; }

        string NarFileName { get; set; }

        CaptureSlotStatus CaptureSlotStatus { get; }

        /// <summary>
        /// Turns rich capture on or off.
        /// </summary>
        void SetRichCaptureMode(bool useRichCapture);
    }
}
