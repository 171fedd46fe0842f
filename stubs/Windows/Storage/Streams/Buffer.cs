// Stand-in for the Windows Runtime buffer types (Windows.Storage.Streams).
namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Capacity { get; }
        uint Length { get; set; }
    }

    /// <summary>
    /// A buffer over a managed array; AsBuffer wraps an array without copying it.
    /// </summary>
    public sealed class Buffer : IBuffer
    {
        public Buffer(uint capacity) : this(new byte[capacity], 0)
        {
        }

        internal Buffer(byte[] data, uint length)
        {
            Data = data;
            Length = length;
        }

        internal byte[] Data { get; }

        public uint Capacity => (uint)Data.Length;

        public uint Length { get; set; }
    }
}
