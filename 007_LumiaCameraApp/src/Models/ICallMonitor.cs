using System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Call monitor.
    /// </summary>
    public interface ICallMonitor
    {
        /// <summary>
        /// Call monitor got activated.
        /// </summary>
        event EventHandler CallActivated;

        /// <summary>
        /// Gets a value indicating if a call is active or not.
        /// </summary>
        bool IsCallActive { get; }

        /// <summary>
        /// Start logging call state changes.
        /// </summary>
        void Load();

        /// <summary>
        /// Stop logging call state changes, and unload resources.
        /// </summary>
        void Unload();

        /// <summary>
        /// Activate the logging.
        /// </summary>
        void Activate();

        /// <summary>
        /// Deactivate the logging.
        /// </summary>
        void Deactivate();
    }
}
