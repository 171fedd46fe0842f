using System;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Shutter key press handler.
    /// </summary>
    public interface IShutterKey
    {
        /// <summary>
        /// Event is fired when the shutter key is half pressed.
        /// </summary>
        event EventHandler HalfPressed;

        /// <summary>
        /// Event is fired when the shutter key is fully pressed.
        /// </summary>
        event EventHandler FullyPressed;

        /// <summary>
        /// Event is fired when the shutter key is released.
        /// </summary>
        event EventHandler Released;

        /// <summary>
        /// Activates the key handler.
        /// </summary>
        void Activate();

        /// <summary>
        /// Deactivates the key handler.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Gets the time stamp and duration for the last key press.
        /// </summary>
        /// <param name="timestamp">Time stamp in milliseconds.</param>
        /// <param name="duration">Duration in milliseconds.</param>
        bool GetLastPressTime(out int timestamp, out int duration);

        /// <summary>
        /// Gets the time stamp for the last key release in milliseconds.
        /// </summary>
        /// <param name="timestamp">Time stamp in milliseconds</param>
        /// <returns>True if the time stamp was valid, otherwise false.</returns>
        bool GetLastReleaseTime(out int timestamp);
    }
}
