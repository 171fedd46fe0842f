using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    public static class BufferExtensions
    {
        /// <summary>
        /// The plane's rows without the padding its pitch leaves after each: height rows of width
        /// bytes, which for a Gray8 mask is its width in pixels.
        /// </summary>
        public static byte[] UnPitchedBuffer(this PlaneBuffer buffer, int width, int height)
        {
            byte[] pitched = buffer.Buffer.ToArray();
            int pitch = (int)buffer.Pitch;
            var result = new byte[width * height];
            for (int y = 0; y < height; y++)
            {
                Array.Copy(pitched, y * pitch, result, y * width, width);
            }
            return result;
        }
    }
}
