namespace Lumia.Metadata.Jpeg
{
    /// <summary>
    /// One marker of JPEG data: its code, the index of its 0xFF byte, and its length field, which
    /// counts the two length bytes and the data after them (0 for markers without one).
    /// </summary>
    public class Marker
    {
        public const int MARKER_LENGTH = 2;

        public Marker(byte type, int index, int length)
        {
            this.Type = type;
            this.Index = index;
            this.Length = length;
        }

        public byte Type { get; private set; }
        public int Index { get; private set; }
        public int Length { get; private set; }

        /// <summary>
        /// Where the data after the length field starts, and how many bytes it has.
        /// </summary>
        public int DataIndex { get { return this.Index + MARKER_LENGTH + 2; } }
        public int DataLength { get { return this.Length - 2; } }

        /// <summary>
        /// Where the next marker starts.
        /// </summary>
        public int End { get { return this.Index + MARKER_LENGTH + this.Length; } }
    }
}
