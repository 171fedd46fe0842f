using System.Runtime.InteropServices;

namespace Lumia.Imaging.Internals
{
    /// <summary>
    /// Exposes an API to native code to get a pointer to the buffer buffer's data.
    /// </summary>
    [ComImport]
    [Guid("905a0fef-bc53-11df-8c49-001e4fc686da")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBufferByteAccess
    {
        /// <summary>
        /// Returns the buffer's data.
        /// </summary>
        System.IntPtr Buffer { get; }
    }
}
