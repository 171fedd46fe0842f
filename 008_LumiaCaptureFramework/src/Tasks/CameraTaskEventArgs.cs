using System;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Outcome of a camera task, carried by its Done event.
    /// </summary>
    public class CameraTaskEventArgs : EventArgs
    {
        public CameraTaskEventArgs(bool succeeded, bool cancelled)
        {
            Succeeded = succeeded;
            Cancelled = cancelled;
        }

        /// <summary>
        /// True when the task did its work.
        /// </summary>
        public bool Succeeded { get; set; }

        /// <summary>
        /// True when the task was cancelled before it finished.
        /// </summary>
        public bool Cancelled { get; set; }
    }
}
