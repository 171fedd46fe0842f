// Stand-in for the Windows Runtime streams (Windows.Storage.Streams), over bytes in memory or the machine's files.
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    public interface IInputStream : IDisposable
    {
    }

    public enum InputStreamOptions
    {
        None,
    }

    public interface IRandomAccessStream : IDisposable
    {
        ulong Size { get; }

        IInputStream GetInputStreamAt(ulong position);

        void Seek(ulong position);

        /// <summary>
        /// Reads up to count bytes from the current position into the buffer, fewer only at the
        /// end of the stream; the operation gives the buffer, its Length set to the bytes read.
        /// </summary>
        IAsyncOperation<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options);

        /// <summary>
        /// Writes the buffer's bytes at the current position; the operation gives how many.
        /// </summary>
        IAsyncOperation<uint> WriteAsync(IBuffer buffer);

        IAsyncOperation<bool> FlushAsync();
    }

    /// <summary>
    /// A file's stream, handed to the share sheet.
    /// </summary>
    public sealed class RandomAccessStreamReference
    {
        private RandomAccessStreamReference(IStorageFile file)
        {
            File = file;
        }

        internal IStorageFile File { get; }

        public static RandomAccessStreamReference CreateFromFile(IStorageFile file)
        {
            return new RandomAccessStreamReference(file);
        }
    }

    public sealed class InMemoryRandomAccessStream : IRandomAccessStream
    {
        private readonly MemoryStream m_data = new MemoryStream();

        public ulong Size
        {
            get { return (ulong)m_data.Length; }
        }

        public IInputStream GetInputStreamAt(ulong position)
        {
            return new ByteInputStream(m_data.ToArray(), (long)position);
        }

        public void Seek(ulong position)
        {
            m_data.Position = (long)position;
        }

        public IAsyncOperation<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
        {
            return Task.FromResult(StreamRandomAccessStream.Read(m_data, buffer, count)).AsAsyncOperation();
        }

        public IAsyncOperation<uint> WriteAsync(IBuffer buffer)
        {
            return StreamRandomAccessStream.Write(m_data, buffer);
        }

        public IAsyncOperation<bool> FlushAsync()
        {
            return Task.FromResult(true).AsAsyncOperation();
        }

        internal Stream Stream
        {
            get { return m_data; }
        }

        public void Dispose()
        {
            m_data.Dispose();
        }

        /// <summary>
        /// Writes at the current position, as the runtime's writers do.
        /// </summary>
        internal void Write(byte[] data)
        {
            m_data.Write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// A stream of the machine's, such as an open file.
    /// </summary>
    internal sealed class StreamRandomAccessStream : IRandomAccessStream
    {
        private readonly Stream m_stream;

        public StreamRandomAccessStream(Stream stream)
        {
            m_stream = stream;
        }

        public ulong Size
        {
            get { return (ulong)m_stream.Length; }
        }

        public IInputStream GetInputStreamAt(ulong position)
        {
            var data = new MemoryStream();
            m_stream.Position = 0;
            m_stream.CopyTo(data);
            return new ByteInputStream(data.ToArray(), (long)position);
        }

        public void Seek(ulong position)
        {
            m_stream.Position = (long)position;
        }

        public IAsyncOperation<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
        {
            return Task.Run(() => Read(m_stream, buffer, count)).AsAsyncOperation();
        }

        public IAsyncOperation<uint> WriteAsync(IBuffer buffer)
        {
            return Write(m_stream, buffer);
        }

        public IAsyncOperation<bool> FlushAsync()
        {
            return Task.Run(() =>
            {
                m_stream.Flush();
                return true;
            }).AsAsyncOperation();
        }

        internal static IAsyncOperation<uint> Write(Stream stream, IBuffer buffer)
        {
            byte[] data = buffer.ToArray();
            return Task.Run(() =>
            {
                stream.Write(data, 0, data.Length);
                return (uint)data.Length;
            }).AsAsyncOperation();
        }

        internal Stream Stream
        {
            get { return m_stream; }
        }

        public void Dispose()
        {
            m_stream.Dispose();
        }

        /// <summary>
        /// Reads up to count bytes from the stream into the buffer, whose capacity must hold them.
        /// </summary>
        internal static IBuffer Read(Stream stream, IBuffer buffer, uint count)
        {
            if (count > buffer.Capacity)
            {
                throw new ArgumentException("The buffer's capacity is smaller than the count.", "count");
            }
            var data = new byte[count];
            int read = 0;
            int last;
            while (read < data.Length && (last = stream.Read(data, read, data.Length - read)) > 0)
            {
                read += last;
            }
            Array.Resize(ref data, read);
            data.CopyTo(buffer);
            buffer.Length = (uint)read;
            return buffer;
        }
    }

    /// <summary>
    /// Reads bytes from a fixed array, from a starting position on.
    /// </summary>
    internal sealed class ByteInputStream : IInputStream
    {
        private readonly byte[] m_data;
        private long m_position;

        public ByteInputStream(byte[] data, long position)
        {
            m_data = data;
            m_position = position;
        }

        public byte[] Read(uint count)
        {
            var length = (int)Math.Max(0, Math.Min(count, m_data.Length - m_position));
            var result = new byte[length];
            Array.Copy(m_data, m_position, result, 0, length);
            m_position += length;
            return result;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DataReader : IDisposable
    {
        private readonly ByteInputStream m_input;
        private byte[] m_loaded = new byte[0];
        private int m_read;

        public DataReader(IInputStream inputStream)
        {
            m_input = (ByteInputStream)inputStream;
        }

        /// <summary>
        /// Loads up to count bytes; the operation gives how many were loaded.
        /// </summary>
        public IAsyncOperation<uint> LoadAsync(uint count)
        {
            var more = m_input.Read(count);
            var loaded = new byte[m_loaded.Length - m_read + more.Length];
            Array.Copy(m_loaded, m_read, loaded, 0, m_loaded.Length - m_read);
            Array.Copy(more, 0, loaded, m_loaded.Length - m_read, more.Length);
            m_loaded = loaded;
            m_read = 0;
            return Task.FromResult((uint)more.Length).AsAsyncOperation();
        }

        /// <summary>
        /// Fills value from the loaded bytes; fewer loaded bytes than it holds throw.
        /// </summary>
        public void ReadBytes(byte[] value)
        {
            if (m_loaded.Length - m_read < value.Length)
            {
                throw new InvalidOperationException("Not enough bytes loaded.");
            }
            Array.Copy(m_loaded, m_read, value, 0, value.Length);
            m_read += value.Length;
        }

        public void Dispose()
        {
        }
    }
}
