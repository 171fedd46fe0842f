using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.Imaging
{
    /// <summary>
    /// A provider class for Windows Runtime compatible buffers from the given stream.
    /// </summary>
    internal class StreamBufferProvider : IBufferProvider, IDisposable
    {
        private Task<IBuffer> m_bufferTask;
        private Stream m_stream;
        
        // The cancellation token source is canceled when the caller cancels the operation
        // returned by GetAsync.
        private CancellationTokenSource m_cts;   

        /// <summary>
        /// Create a new instance of StreamBufferProvider.
        /// </summary>
        /// <param name="stream">The stream to provide a buffer from. The stream is read to end.</param>
        public StreamBufferProvider(Stream stream)
        {
            m_stream = stream;
            m_cts = new CancellationTokenSource();
        }
        
        #region IBufferProvider members

        /// <summary>
        /// Loads the stream into memeory as an IBuffer.
        /// </summary>
        /// <returns>A task representing a <see cref="Windows.Storage.Streams.IBuffer"/>.</returns>
        public IAsyncOperation<IBuffer> GetAsync()
        {
            // Lazy initialization of the buffer.
            LazyInitializer.EnsureInitialized(ref m_bufferTask, LoadStreamAsync);

            // Create the operation from member task.
            return AsyncInfo.Run((cancellationToken) =>  // This lamba function is called by our implementation when operation is started.
            {
                // Registers a callback when the passed in cancellationToken is canceled.
                cancellationToken.Register(() =>
                {
                    // Cancelling any returned operation cancels the shared source, although the
                    // load task does not observe it.
                    m_cts.Cancel();
                });

                // Every operation returns the same cached task, so the stream is read only once.
                return m_bufferTask;
            });
        }

        /// <summary>
        /// Loads all content in the stream as a buffer.
        /// </summary>
        /// <returns>A buffer with the complete contents of the stream.</returns>
        private async Task<IBuffer> LoadStreamAsync()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // The whole stream is read to its end from its current position.
                await m_stream.CopyToAsync(memoryStream);
                
                memoryStream.SetLength(memoryStream.Length);

                // ToArray copies the bytes, so the buffer stays valid after the MemoryStream is
                // disposed.
                return memoryStream.ToArray().AsBuffer();
            }
        }

        /// <summary>
        /// Reset the shared state of this object by releasing the buffer, decrements references, etc...
        /// </summary>
        public void Dispose()
        {
            DisposableHelper.DisposeAndSetToNull(ref m_cts);
            // After Dispose, GetAsync returns a null buffer instead of rereading the stream.
            m_bufferTask = Task.FromResult<IBuffer>(null);
            m_stream = null;
        }

        #endregion
    }
}
