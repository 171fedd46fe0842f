using Lumia.Imaging.Internals;
using System.Runtime.InteropServices;
using Windows.Storage.Streams;

namespace Lumia.InteropServices.WindowsRuntime
{
    /// <summary>Represents the WinRT wrapper around a collection of bytes</summary>
    public static class WindowsRuntimeBufferExtensions
    {
        /// <summary>
        /// Creates a <see cref="Windows.Storage.Streams.IBuffer"/> from a .NET byte 
        /// array. Once the data has been used by the .NET API will be released.
        /// </summary>
        /// <param name="data">The array to use as the source for the buffer object.</param>
        /// <returns>An <see cref="Windows.Storage.Streams.IBuffer"/> whose data is 
        /// initialized from the specified array. Once the data has been used by the 
        /// .NET API will be released.</returns>
        public static IBuffer AsBufferWithRelease(this byte[] data)
        {
            // Every overload passes the element size in bytes, the array's element count, and then
            // the start index and length. The full-array forms use 0 and data.Length.
            return new ArrayBufferAdapter(data, Marshal.SizeOf<byte>(), data.Length, 0, data.Length);
        }

        /// <summary>Creates a <see cref="Windows.Storage.Streams.IBuffer"/> from a .NET byte array, using
        /// a subset of the array data. Once the data has been used by the .NET API will be released.
        /// </summary>
        /// <param name="data">The array to use as the source for the buffer object.</param>
        /// <param name="index">A 0-based index in data that marks the start of the bytes to be used in the buffer.</param>
        /// <param name="length">The number of bytes to use from the byte buffer.</param>
        /// <returns>An <see cref="Windows.Storage.Streams.IBuffer"/> whose data is initialized from the specified 
        /// array. Once the data has been used by the .NET API will be released.</returns>
        public static IBuffer AsBufferWithRelease(this byte[] data, int index, int length)
        {
            // The index and length are passed on unchanged, with data.Length as the bound.
            return new ArrayBufferAdapter(data, Marshal.SizeOf<byte>(), data.Length, index, length);
        }

        /// <summary>Creates a <see cref="Windows.Storage.Streams.IBuffer"/> from an int array.</summary>
        /// <param name="data">The array to use as the source for the buffer object.</param>
        /// <returns>An <see cref="Windows.Storage.Streams.IBuffer"/> whose data is initialized from the specified array.</returns>
        public static IBuffer AsBuffer(this int[] data)
        {
            // Marshal.SizeOf<int>() is 4, so an int array reports an element size four times that
            // of a byte array.
            return new ArrayBufferAdapter(data, Marshal.SizeOf<int>(), data.Length, 0, data.Length);
        }

        /// <summary>Creates an IBuffer from an int array.
        /// <para>This method creates an IBuffer using a subset of the array data.</para></summary>
        /// <param name="data">The array to use as the source for the buffer object.</param>
        /// <param name="index">A 0-based index in data that marks the start of the bytes to be used in the buffer.</param>
        /// <param name="length">The number of bytes to use from the int buffer.</param>
        /// <returns>An <see cref="Windows.Storage.Streams.IBuffer"/> whose data is initialized from the specified array.</returns>
        public static IBuffer AsBuffer(this int[] data, int index, int length)
        {
            return new ArrayBufferAdapter(data, Marshal.SizeOf<int>(), data.Length, index, length);
        }

        /// <summary>Creates a <see cref="Windows.Storage.Streams.IBuffer"/> from a uint array.</summary>
        /// <param name="data">The array to use as the source for the buffer object.</param>
        /// <returns>An <see cref="Windows.Storage.Streams.IBuffer"/> whose data is initialized from the specified array.</returns>
        public static IBuffer AsBuffer(this uint[] data)
        {
            // Same as the int overload, with 4-byte elements; the custom bases use this overload
            // for their pixel arrays.
            return new ArrayBufferAdapter(data, Marshal.SizeOf<uint>(), data.Length, 0, data.Length);
        }

        /// <summary>Creates an IBuffer from a uint array.
        /// <para>This method creates an IBuffer using a subset of the array data.</para></summary>
        /// <param name="data">The array to use as the source for the buffer object.</param>
        /// <param name="index">A 0-based index in <paramref name="data"/> that marks the start of the bytes to be used in the buffer.</param>
        /// <param name="length">The number of bytes to use from the int buffer.</param>
        /// <returns>An <see cref="Windows.Storage.Streams.IBuffer"/> whose data is initialized from the specified array.</returns>
        public static IBuffer AsBuffer(this uint[] data, int index, int length)
        {
            return new ArrayBufferAdapter(data, Marshal.SizeOf<uint>(), data.Length, index, length);
        }
    }
}
