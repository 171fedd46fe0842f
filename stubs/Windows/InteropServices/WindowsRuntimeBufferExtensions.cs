// Stand-in for the Windows Runtime buffer interop extensions (System.Runtime.InteropServices.WindowsRuntime).
using System;
using System.Linq;
using System.Reflection;
using global::Windows.Storage.Streams;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class WindowsRuntimeBufferExtensions
    {
        /// <summary>
        /// The interface through which native code asks any buffer for a pointer to its bytes.
        /// </summary>
        private static readonly Guid IID_IBufferByteAccess = new Guid("905a0fef-bc53-11df-8c49-001e4fc686da");

        public static IBuffer AsBuffer(this byte[] source)
        {
            return new global::Windows.Storage.Streams.Buffer(source, (uint)source.Length);
        }

        /// <summary>
        /// Copies the buffer's Length bytes into a new array.
        /// </summary>
        public static byte[] ToArray(this IBuffer source)
        {
            var result = new byte[source.Length];
            source.CopyTo(result);
            return result;
        }

        /// <summary>
        /// Copies the buffer's Length bytes to the start of the array.
        /// </summary>
        public static void CopyTo(this IBuffer source, byte[] destination)
        {
            int count = (int)source.Length;
            if (count > destination.Length)
            {
                throw new ArgumentException("The array is shorter than the buffer.", "destination");
            }
            var buffer = source as global::Windows.Storage.Streams.Buffer;
            if (buffer != null)
            {
                Array.Copy(buffer.Data, destination, count);
                return;
            }
            AccessBytes(source, pointer => Marshal.Copy(pointer, destination, 0, count));
        }

        /// <summary>
        /// Copies the whole array to the start of the buffer, and lengthens the buffer to it where
        /// it is shorter.
        /// </summary>
        public static void CopyTo(this byte[] source, IBuffer destination)
        {
            if (source.Length > destination.Capacity)
            {
                throw new ArgumentException("The buffer's capacity is smaller than the array.", "destination");
            }
            var buffer = destination as global::Windows.Storage.Streams.Buffer;
            if (buffer != null)
            {
                Array.Copy(source, buffer.Data, source.Length);
            }
            else
            {
                AccessBytes(destination, pointer => Marshal.Copy(source, 0, pointer, source.Length));
            }
            if (destination.Length < source.Length)
            {
                destination.Length = (uint)source.Length;
            }
        }

        /// <summary>
        /// Runs the action on a pointer to the bytes of a buffer made elsewhere, asked for the way
        /// native code asks: through the interface the object implements with the byte-access IID,
        /// found by reflection as there is no COM here. The buffer's own release interface is then
        /// called once, so that the buffer unpins its memory.
        /// </summary>
        private static void AccessBytes(IBuffer buffer, Action<IntPtr> action)
        {
            Type type = buffer.GetType();
            Type byteAccess = type.GetInterfaces().FirstOrDefault(i => i.GUID == IID_IBufferByteAccess);
            if (byteAccess == null)
            {
                throw new NotSupportedException("The buffer gives no access to its bytes: " + type);
            }
            Type release = type.GetInterfaces().FirstOrDefault(i => i.Name == "IReleaseBufferByteAccess");

            var pointer = (IntPtr)Invoke(buffer, byteAccess, "get_Buffer");
            try
            {
                action(pointer);
            }
            finally
            {
                if (release != null)
                {
                    Invoke(buffer, release, "ReleaseBuffer");
                }
            }
        }

        private static object Invoke(object target, Type interfaceType, string methodName)
        {
            InterfaceMapping map = target.GetType().GetInterfaceMap(interfaceType);
            int index = Array.FindIndex(map.InterfaceMethods, m => m.Name == methodName);
            return map.TargetMethods[index].Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
