using System.Runtime.InteropServices;
using Windows.Storage.Streams;

namespace Lumia.Imaging.Internals
{
    /// <summary>
    /// An IBuffer wrapper for an Array in managed memory. Provides IBufferByteAccess to work with Stream,
    /// ReadableFile etc.
    /// </summary>
    internal sealed class ArrayBufferAdapter : IBuffer, IBufferByteAccess, IAgileObject, IReleaseBufferByteAccess, System.IDisposable
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="array">A managed array.</param>
        /// <param name="arrayElementSize">The size of each element in the provided managed array.</param>
        /// <param name="arrayLength">Length of the managed array.</param>
        /// <param name="index">A start index inside the managed array.</param>
        /// <param name="length">The number of array elements to wrap.</param>
        public ArrayBufferAdapter(object array, int arrayElementSize, int arrayLength, int index, int length)
        {
            if (array == null)
            {
                throw new System.ArgumentNullException("array");
            }
            if (!(array is System.Array))
            {
                throw new System.ArgumentException("Expected array.", "array");
            }
            // index must point inside the array, so an empty array (arrayLength 0) is always
            // rejected here.
            if (index < 0 || index >= arrayLength)
            {
                throw new System.ArgumentOutOfRangeException("index");
            }
            // Zero length is rejected, and index + length may not pass the array end; for example
            // index 2 and length 3 need arrayLength of at least 5.
            if (length <= 0 || (index + length) > arrayLength)
            {
                throw new System.ArgumentOutOfRangeException("length");
            }

            m_lockObject = new object();
            m_data = array;
            // Offset and length are in bytes, so an int[] wrapped from index 4 with
            // arrayElementSize 4 starts 16 bytes in.
            m_pointerOffset = index * arrayElementSize;
            m_length = (uint)(length * arrayElementSize);
            // Capacity is fixed at creation; Length may later shrink but never grow past it.
            m_capacity = m_length;

            // Each constructed adapter is counted so that created and disposed totals can be
            // compared in DiagnosticInfo.
            DiagnosticInfo.IncrementCreatedCloseableBufferObjects();
        }

        /// <summary>
        /// The finalizer disposes even while refCount is nonzero, freeing any pin a client never
        /// released. Its exceptions are swallowed so finalization cannot fail.
        /// </summary>
        ~ArrayBufferAdapter()
        {
            try
            {
                lock (m_lockObject)
                {
                    this.DisposeInternal();
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void TryDispose()
        {
            // Disposal is deferred while native code still holds a pointer from
            // IBufferByteAccess.Buffer; the last ReleaseBuffer call completes it.
            if (m_isDisposeRequested && !m_isDisposed)
            {
                if (m_refCount == 0)
                {
                    DisposeInternal();

                    // Finalization is suppressed only on this deferred path; a Dispose that had to
                    // wait leaves the finalizer registered.
                    System.GC.SuppressFinalize(this);
                }
            }
        }

        private void DisposeInternal()
        {
            // Handle multiple dispose calls in a way that still ensures finalizer runs
            //   - by secondary dispose calls at worst making finalization slightly slower.
            if (m_isDisposed)
            {
                return;
            }

            // In the normal case, the fetched buffer should be disposed by the client
            // application. However, in case the client code is buggy, the buffer would be
            // left in pinned state. The client also would have no reference for the 
            // GCHandle.AddrOfPinnedObject() pointer, so this would only amount to leaking.
            // We could check for the refcount here, but GC should ensure that nobody is
            // accessing this object while it is Disposed/finalized...
            m_isDisposed = true;
            // The handle may be unallocated when no pointer was ever fetched, or when the last
            // release already freed it.
            if (m_pinnedHandle.IsAllocated)
            {
                m_pinnedHandle.Free();
            }

            // Dropping the array reference lets the GC reclaim it after disposal.
            m_data = null;

            DiagnosticInfo.IncrementDisposedCloseableBufferObjects();
        }

        private void ThrowIfDisposed()
        {
            if (m_isDisposed)
            {
                throw new System.ObjectDisposedException("Object is already disposed.");
            }
        }

        #region IDisposable Members

        void System.IDisposable.Dispose()
        {
            lock (m_lockObject)
            {
                // The request is recorded first so that a later ReleaseBuffer down to zero can
                // finish the disposal.
                m_isDisposeRequested = true;
                TryDispose();
            }
        }

        #endregion

        #region IBuffer Members

        uint IBuffer.Capacity
        {
            get
            {
                lock (m_lockObject)
                {
                    return m_capacity;
                }
            }
        }

        uint IBuffer.Length
        {
            get
            {
                lock (m_lockObject)
                {
                    return m_length;
                }
            }
            set
            {
                lock (m_lockObject)
                {
                    // Length can only move within the fixed capacity, which is the byte size
                    // wrapped at creation.
                    if (value > m_capacity)
                    {
                        throw new System.ArgumentException("Length cannot exceed Capacity.");
                    }

                    m_length = value;
                }
            }
        }

        #endregion

        #region IBufferByteAccess Members

        System.IntPtr IBufferByteAccess.Buffer
        {
            get
            {
                lock (m_lockObject)
                {
                    // This is a bit inefficient, because we really only need to pin one element (the first, at index m_pointerOffset)
                    // instead of the whole object. This would potentially make GC run faster by not needing to manage as many
                    // pinned objects. However to pin a single element, we'd have to handle two cases: The case where our buffer is using
                    // the GC-object, such as the int[] below, and case where it would use a single boxed value type instance.
                    // Note that since GCHandle is a weak type, GC could move the object in the meantime, if it is not pinned.

                    ThrowIfDisposed();
                    // Every pointer handed out must be balanced by one ReleaseBuffer; the count
                    // keeps the array pinned until all are returned.
                    m_refCount++;
                    // Only the first outstanding access pins the array; nested accesses reuse the
                    // same handle.
                    if (!m_pinnedHandle.IsAllocated)
                    {
                        m_pinnedHandle = GCHandle.Alloc(m_data, GCHandleType.Pinned);
                        DiagnosticInfo.IncrementAllocedPinnedGCHandles();
                    }
                    // The pointer stays valid only while the pin is held, so until the matching
                    // ReleaseBuffer.
                    return System.IntPtr.Add(m_pinnedHandle.AddrOfPinnedObject(), m_pointerOffset);
                }
            }
        }

        #endregion
        #region IReleaseBufferByteAccess Members

        void IReleaseBufferByteAccess.ReleaseBuffer() 
        {
            lock (m_lockObject)
            {
                // A release with no outstanding access would underflow the count and free an
                // unallocated handle.
                if (m_refCount == 0)
                {
                    throw new System.InvalidOperationException("Attempted release when refcount is zero.");
                }

                m_refCount--;
                if (m_refCount == 0)
                {
                    // The pin is dropped only when no native pointer is outstanding.
                    this.m_pinnedHandle.Free();
                    DiagnosticInfo.IncrementFreedPinnedGCHandles();
                    TryDispose();
                }
            }
        }

        #endregion

        private readonly object m_lockObject;
        private int m_refCount;

        private object m_data;  // In our current implementation, the object is an Array.
        private GCHandle m_pinnedHandle;
        private bool m_isDisposeRequested;
        private bool m_isDisposed;
        private uint m_length;
        private readonly uint m_capacity;
        private readonly int m_pointerOffset;
    }
}
