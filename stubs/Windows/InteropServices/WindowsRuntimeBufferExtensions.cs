// Stand-in for the Windows Runtime buffer interop extensions (System.Runtime.InteropServices.WindowsRuntime).
using System;
using global::Windows.Storage.Streams;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source)
        {
            return new global::Windows.Storage.Streams.Buffer(source, (uint)source.Length);
        }

        public static byte[] ToArray(this IBuffer source)
        {
            var buffer = source as global::Windows.Storage.Streams.Buffer;
            if (buffer == null)
            {
                throw new NotSupportedException("Not a buffer of this runtime: " + source.GetType());
            }
            var result = new byte[buffer.Length];
            Array.Copy(buffer.Data, result, result.Length);
            return result;
        }
    }
}
