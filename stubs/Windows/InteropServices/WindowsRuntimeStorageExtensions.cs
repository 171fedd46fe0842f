// Stand-in for the Windows Runtime file and stream interop extensions (System.IO).
using System.Threading.Tasks;
using global::Windows.Storage;
using global::Windows.Storage.Streams;

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this IStorageFile windowsRuntimeFile)
        {
            return Task.Run(() => (Stream)File.OpenRead(windowsRuntimeFile.Path));
        }

        /// <summary>
        /// Opens the file for writing from its start; what it held stays until overwritten.
        /// </summary>
        public static Task<Stream> OpenStreamForWriteAsync(this IStorageFile windowsRuntimeFile)
        {
            return Task.Run(() => (Stream)new FileStream(windowsRuntimeFile.Path, FileMode.OpenOrCreate, FileAccess.ReadWrite));
        }
    }

    public static class WindowsRuntimeStreamExtensions
    {
        public static IRandomAccessStream AsRandomAccessStream(this Stream stream)
        {
            return new StreamRandomAccessStream(stream);
        }

        /// <summary>
        /// The stream under the Windows Runtime one, at its position; disposing either disposes both.
        /// </summary>
        public static Stream AsStreamForRead(this IRandomAccessStream windowsRuntimeStream)
        {
            var file = windowsRuntimeStream as StreamRandomAccessStream;
            if (file != null)
            {
                return file.Stream;
            }
            var memory = windowsRuntimeStream as InMemoryRandomAccessStream;
            if (memory != null)
            {
                return memory.Stream;
            }
            throw new NotSupportedException("The stream was made elsewhere: " + windowsRuntimeStream.GetType());
        }
    }
}
