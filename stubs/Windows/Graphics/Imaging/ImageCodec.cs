// Part of the stand-in for the Windows Runtime imaging (Windows.Graphics.Imaging): JPEG and PNG coding over the stb packages.
using System;
using System.IO;

namespace Windows.Graphics.Imaging
{
    /// <summary>
    /// Pixels here are 8-bit RGBA, row by row.
    /// </summary>
    internal static class ImageCodec
    {
        public static byte[] EncodeJpeg(byte[] rgba, int width, int height)
        {
            using (var output = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(rgba, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, output, 90);
                return output.ToArray();
            }
        }

        public static byte[] Decode(byte[] file, out int width, out int height)
        {
            var image = StbImageSharp.ImageResult.FromMemory(file, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            return image.Data;
        }

        public static void ReadSize(byte[] file, out int width, out int height)
        {
            var info = StbImageSharp.ImageInfo.FromStream(new MemoryStream(file));
            if (info == null)
            {
                throw new InvalidDataException("Not an image.");
            }
            width = info.Value.Width;
            height = info.Value.Height;
        }

        /// <summary>
        /// Nearest-neighbour scaling.
        /// </summary>
        public static byte[] Scale(byte[] rgba, int width, int height, int newWidth, int newHeight)
        {
            var result = new byte[newWidth * newHeight * 4];
            for (int y = 0; y < newHeight; y++)
            {
                int sy = (int)((long)y * height / newHeight);
                for (int x = 0; x < newWidth; x++)
                {
                    int sx = (int)((long)x * width / newWidth);
                    Array.Copy(rgba, (sy * width + sx) * 4, result, (y * newWidth + x) * 4, 4);
                }
            }
            return result;
        }
    }
}
