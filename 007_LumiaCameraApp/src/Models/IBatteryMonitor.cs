using System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Monitors battery; ChargeChanged is raised only between Activate and Deactivate.
    /// </summary>
    public interface IBatteryMonitor
    {
        /// <summary>
        /// Event is fired whenever the battery charge level changes.
        /// </summary>
        event EventHandler ChargeChanged;

        /// <summary>
        /// Gets the current battery charge level.
        /// </summary>
        int Charge { get; }

        void Activate();

        void Deactivate();
    }
}
