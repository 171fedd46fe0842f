namespace Lumia.Imaging.Internals
{
    /// <summary>
    /// Lets native code hand back a pointer it got through <see cref="IBufferByteAccess.Buffer"/>:
    /// one call for each pointer, after which the buffer may unpin its memory.
    /// </summary>
    internal interface IReleaseBufferByteAccess
    {
        void ReleaseBuffer();
    }
}
