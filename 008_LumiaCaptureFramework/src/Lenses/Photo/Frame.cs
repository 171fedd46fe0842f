using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage.Streams;

namespace Lumia.CaptureFramework.Lenses.Photo
{
    /// <summary>
    /// Photo frame.
    /// </summary>
    public class Frame : IDisposable
    {
        /// <summary>
        /// Stream descriptor / container (MF binding).
        /// </summary>
        public IRandomAccessStream Stream { get; set; }

        /// <summary>
        /// Frame width.
        /// </summary>
        public uint Width { get; set; }

        /// <summary>
        /// Frame height.
        /// </summary>
        public uint Height { get; set; }

        /// <summary>
        /// Frame index.
        /// </summary>
        public uint Index { get; set; }

        /// <summary>
        /// Get buffer data. Only the first call will return data, subsequent calls will return null.
        /// </summary>
        /// <returns>Asynchronous operation.</returns>
        public async Task<byte[]> DetachDataAsync()
        {
            // A null Stream means the data was already detached or the frame disposed, so later
            // calls fall through to return null.
            if (Stream != null)
            {
                // Stream.Size is a ulong; the array takes the whole stream, so a stream over the
                // array size limit cannot be read here.
                byte[] data = new byte[Stream.Size];

                // Reading starts at offset zero regardless of the stream's current position.
                using (DataReader dataReader = new DataReader(Stream.GetInputStreamAt(0)))
                {
                    await dataReader.LoadAsync((uint)Stream.Size);
                    dataReader.ReadBytes(data);
                }

                // Dispose of frame.
                Stream.Dispose();
                // Clearing the reference makes Dispose and any later DetachDataAsync call a no-op
                // for this stream.
                Stream = null;

                return data;
            }

            return null;
        }        

        /// <summary>
        /// Dispose frame.
        /// </summary>
        public void Dispose()
        {
            // Managed members are only touched from Dispose, never from the finalizer, where the
            // stream may already be finalized.
            DisposeManagedResources();
            DisposeNativeResources();

            // Dispose has already done the finalizer's work, so finalization is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~Frame()
        {
            DisposeNativeResources();
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        private void DisposeManagedResources()
        {
            if (Stream != null)
            {
                Stream.Dispose();
                Stream = null;
            }
        }

        /// <summary>
        /// Dispose native resources.
        /// </summary>
        private void DisposeNativeResources()
        {
            // No native resources to be disposed.
        }
    }
}
