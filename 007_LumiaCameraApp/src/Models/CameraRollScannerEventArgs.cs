using System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Tells that a scan of the camera roll has completed.
    /// </summary>
    public class CameraRollScannerEventArgs : EventArgs
    {
    }
}
