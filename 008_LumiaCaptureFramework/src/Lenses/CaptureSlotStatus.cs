namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// Tracks capture slot counts. Both values default to 0, which means none available and no
    /// capacity.
    /// </summary>
    public class CaptureSlotStatus
    {
        /// <summary>
        /// Gets, sets the current number of available capture slots.
        /// </summary>
        public uint Available { get; set; }

        /// <summary>
        /// Gets, sets the maximum capacity of capture slots. The number of maximum capture slots
        /// is typically platform-specific.
        /// </summary>
        public uint Capacity { get; set; }

        public CaptureSlotStatus(uint available = 0, uint capacity = 0)
        {
            Available = available;
            Capacity = capacity;
        }
    }
}
