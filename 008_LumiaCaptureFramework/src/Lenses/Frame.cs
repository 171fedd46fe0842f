using System;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// Frame class represesnts a captured image and associated meta data.
    /// </summary>
    public class Frame : IDisposable
    {
        /// <summary>
        /// Gets or sets captured and encoeded frame as a image file stream.
        /// </summary>
        public IRandomAccessStream Stream { get; set; }

        /// <summary>
        /// Gets or sets width of captured frame in pixels.
        /// </summary>
        public uint Width { get; set; }

        /// <summary>
        /// Gets or sets height of captured frame in pixels.
        /// </summary>
        public uint Height { get; set; }

        /// <summary>
        /// Gets or sets index of captured frame. Index value indicates frame's 
        /// capture within the burst.
        /// </summary>
        public uint Index { get; set; }

        /// <summary>
        /// Gets a frame as a byte array. The stream's position is moved to 0, so this read operation
        /// always reads the entire buffer.
        /// </summary>
        /// <returns>Returns an awaitable task.</returns>
        public async Task<byte[]> DetachDataAsync()
        {
            // Returns null when there is no stream.
            byte[] data = null;

            if (Stream != null)
            {
                // The buffer is sized to the whole stream, and the reader starts at offset 0
                // regardless of the stream's current position.
                data = new byte[Stream.Size];

                using (var dataReader = new Windows.Storage.Streams.DataReader(Stream.GetInputStreamAt(0)))
                {
                    await dataReader.LoadAsync((uint)Stream.Size);
                    dataReader.ReadBytes(data);
                }

                // The frame gives up its stream once the bytes are copied. A second call returns
                // null, and Dispose afterwards does nothing.
                Stream.Dispose();
                Stream = null;
            }

            return data;
        }

        public void Dispose()
        {
            DisposeManagedResources();
            DisposeNativeResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer only touches native resources, because the managed stream may already have
        /// been finalized.
        /// </summary>
        ~Frame()
        {
            DisposeNativeResources();
        }

        private void DisposeManagedResources()
        {
            if (Stream != null)
            {
                Stream.Dispose();
                Stream = null;
            }
        }

        private void DisposeNativeResources()
        {
        }
    }
}
