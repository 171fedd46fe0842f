namespace Lumia.CaptureFramework.Lenses.Photo
{
    /// <summary>
    /// Available and Capacity are not checked against each other; both default to 0.
    /// </summary>
    public class CaptureSlotStatus
    {
        /// <summary>
        /// Available slots.
        /// </summary>
        public uint Available { get; set; }
        /// <summary>
        /// Total capacity of slots.
        /// </summary>
        public uint Capacity { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="available">Available slots.</param>
        /// <param name="capacity">Capacity of slots.</param>
        public CaptureSlotStatus(uint available = 0, uint capacity = 0)
        {
            Available = available;
            Capacity = capacity;
        }
    }
}
