using System.Threading;

namespace Lumia.Imaging
{
    /// <summary>
    /// Process-wide counters for buffer adapters and pinned handles; created minus disposed gives
    /// the live adapters.
    /// </summary>
    internal static class DiagnosticInfo
    {
        public static void IncrementCreatedCloseableBufferObjects()
        {
            // Interlocked keeps the counts exact when adapters are created and finalized on
            // different threads.
            Interlocked.Increment(ref m_createdCloseableBufferObjects);
        }

        public static void IncrementDisposedCloseableBufferObjects()
        {
            Interlocked.Increment(ref m_disposedCloseableBufferObjects);
        }

        public static long CreatedCloseableBufferObjects
        {
            get
            {
                // Interlocked.Read gives an untorn 64-bit read on 32-bit devices, where a plain
                // long read is not atomic.
                return Interlocked.Read(ref m_createdCloseableBufferObjects);
            }
        }

        public static long DisposedCloseableBufferObjects
        {
            get 
            {
                return Interlocked.Read(ref m_disposedCloseableBufferObjects);
            }
        }

        public static void IncrementAllocedPinnedGCHandles()
        {
            Interlocked.Increment(ref m_allocedPinnedGCHandles);
        }

        public static void IncrementFreedPinnedGCHandles()
        {
            Interlocked.Increment(ref m_freedPinnedGCHandles);
        }

        /// <summary>
        /// Alloced minus freed gives the number of arrays currently pinned.
        /// </summary>
        public static long AllocedPinnedGCHandles
        {
            get
            {
                return Interlocked.Read(ref m_allocedPinnedGCHandles);
            }
        }

        public static long FreedPinnedGCHandles
        {
            get
            {
                return Interlocked.Read(ref m_freedPinnedGCHandles);
            }
        }

        private static long m_createdCloseableBufferObjects;
        private static long m_disposedCloseableBufferObjects;
        private static long m_allocedPinnedGCHandles;
        private static long m_freedPinnedGCHandles;
    }
}
