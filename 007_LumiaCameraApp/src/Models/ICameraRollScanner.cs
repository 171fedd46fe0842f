using System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// A scanner interface for camera roll.
    /// </summary>
    public interface ICameraRollScanner
    {
        /// <summary>
        /// Event is fired when the camera roll scan has completed.
        /// </summary>
        event EventHandler<CameraRollScannerEventArgs> Scanned;

        /// <summary>
        /// Start scanning for camera roll content.
        /// </summary>
        void StartScanning();
    }
}
