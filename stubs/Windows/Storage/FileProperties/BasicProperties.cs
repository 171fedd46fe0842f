// Stand-in for a file's basic properties (Windows.Storage.FileProperties): its size on the machine's file system.
namespace Windows.Storage.FileProperties
{
    public sealed class BasicProperties
    {
        internal BasicProperties(ulong size)
        {
            Size = size;
        }

        /// <summary>
        /// The file's length in bytes.
        /// </summary>
        public ulong Size { get; }
    }
}
