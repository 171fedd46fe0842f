using System;
using Windows.Foundation;

namespace Lumia.CaptureFramework.Lenses.Photo
{
    /// <summary>
    /// A continuous photo capture lens, which can be used to capture simultaneously as high and low resolution images.
    /// See <seealso cref="PhotoCaptureMode"/> for more information on the supported capture modes.
    /// </summary>
    public interface IDualPhotoLens : IPhotoLens
    {
        /// <summary>
        /// Raised when SlowRes image is saved.
        /// </summary>
        event EventHandler LowResImageSaved;

        /// <summary>
        /// Raised when lock state of cache thread changes.
        /// </summary>
        event EventHandler CaptureSlotStatusChanged;

        /// <summary>
        /// Raised when the rich capture mode changes.
        /// </summary>
        event EventHandler<string> MagicModeChanged;

        /// <summary>
        /// Sets the low-res (thumbnail) image size.
        /// </summary>
        Size LowResImageSize { get; set; }

        /// <summary>
        /// Sets the full path to the directory where the captured photos are saved.
        /// If the directory does not exist, it will be created.
        /// </summary>
        string CameraRollPath { get; set; }

        /// <summary>
        /// Sets the filename of the temporary image file (containing data for both low-res & high-res).
        /// The file is removed after saving is complete.
        /// </summary>
        string TempImageFileName { get; set; }

        /// <summary>
        /// Sets the filename of the low-res image data (even when BOTH_LOW_AND_HI is set).
        /// </summary>
        string LowResImageFileName { get; set; }

        /// <summary>
        /// Sets the filename of the hi-res image data (if BOTH_LOW_AND_HI / HI_RES_ONLY).
        /// </summary>
        string HighResImageFileName { get; set; }

        /// <summary>
        /// Sets the filename of the raw image data.
        /// </summary>
        string RawImageFileName { get; set; }

        /// <summary>
        /// Sets the filename of the NAR file.
        /// Note: NAR file is always created when FnF mode is on and LDR=false.
        /// </summary>
        string NarFileName { get; set; }

        /// <summary>
        /// Gets the current status of catpure slot that either 0 or 1. 
        /// </summary>
        CaptureSlotStatus CaptureSlotStatus { get; }

        /// <summary>
        /// Set rich or normal capture mode in the live viewfinder.
        /// </summary>
        /// <param name="useRichCapture">Enabling and disabling rich capture in viewfinder.</param>
        void SetRichCaptureMode(bool useRichCapture);
    }
}
