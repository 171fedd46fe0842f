using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    /// <summary>
    /// In-place changes to the colour-pop bitmaps. A colour-pop editing mask is a 4-byte bitmap with
    /// blue, green, red and alpha bytes (Bgra8888 or Pbgra32): a grey copy of the picture whose
    /// opaque pixels are shown grey and whose transparent pixels let the colour through.
    /// </summary>
    public static class BitmapUtils
    {
        /// <summary>
        /// The weights of the pipeline's grey copy (ColorpopEffect), so that the editing mask looks
        /// like the result.
        /// </summary>
        private const double RedWeight = 0.302;
        private const double GreenWeight = 0.592;
        private const double BlueWeight = 0.110;

        /// <summary>
        /// A Gray8 blend mask value at or above this shows the grey copy; below it keeps the colour.
        /// </summary>
        internal const byte GrayThreshold = 128;

        /// <summary>
        /// Turns each pixel of a Bgra8888 or Pbgra32 bitmap into its grey, opaque.
        /// </summary>
        public static void MakeBitmapBW(Bitmap bitmap)
        {
            PlaneBuffer plane = bitmap.Buffers[0];
            byte[] bytes = plane.Buffer.ToArray();
            int width = (int)bitmap.Dimensions.Width;
            int height = (int)bitmap.Dimensions.Height;
            for (int y = 0; y < height; y++)
            {
                for (int i = y * (int)plane.Pitch, end = i + width * 4; i < end; i += 4)
                {
                    double gray = BlueWeight * bytes[i] + GreenWeight * bytes[i + 1] + RedWeight * bytes[i + 2];
                    byte value = (byte)Math.Min(255, Math.Round(gray));
                    bytes[i] = value;
                    bytes[i + 1] = value;
                    bytes[i + 2] = value;
                    bytes[i + 3] = 255;
                }
            }
            bytes.CopyTo(plane.Buffer);
        }

        /// <summary>
        /// Makes transparent each pixel of the editing mask where the Gray8 blend mask of the same
        /// size keeps the colour (a value below 128). Only the alpha byte changes, so the grey stays
        /// for when a brush makes the pixel opaque again.
        /// </summary>
        public static void SetPixelsTransparent(Bitmap editingMask, Bitmap blendMask)
        {
            int width = (int)blendMask.Dimensions.Width;
            byte[] blend = blendMask.Buffers[0].UnPitchedBuffer(width, (int)blendMask.Dimensions.Height);
            SetAlpha(editingMask, 0, (x, y) => blend[y * width + x] < GrayThreshold);
        }

        /// <summary>
        /// Fills a Gray8 colour-pop mask with 255: grey everywhere, no colour kept.
        /// </summary>
        public static void FillGrayMask(Bitmap bitmap)
        {
            PlaneBuffer plane = bitmap.Buffers[0];
            byte[] bytes = plane.Buffer.ToArray();
            int width = (int)bitmap.Dimensions.Width;
            for (int y = 0; y < (int)bitmap.Dimensions.Height; y++)
            {
                Array.Fill(bytes, (byte)255, y * (int)plane.Pitch, width);
            }
            bytes.CopyTo(plane.Buffer);
        }

        /// <summary>
        /// The pixels of a 4-byte bitmap with blue, green, red and alpha bytes as 0xAARRGGBB, row
        /// after row without padding.
        /// </summary>
        internal static uint[] GetPixels(Bitmap bitmap)
        {
            int width = (int)bitmap.Dimensions.Width;
            byte[] bytes = bitmap.Buffers[0].UnPitchedBuffer(width * 4, (int)bitmap.Dimensions.Height);
            var pixels = new uint[bytes.Length / 4];
            System.Buffer.BlockCopy(bytes, 0, pixels, 0, bytes.Length);
            return pixels;
        }

        /// <summary>
        /// Sets the alpha byte of each pixel (x, y) of a 4-byte editing mask for which the test
        /// holds; the colour bytes stay as they are.
        /// </summary>
        internal static void SetAlpha(Bitmap bitmap, byte alpha, Func<int, int, bool> test)
        {
            PlaneBuffer plane = bitmap.Buffers[0];
            byte[] bytes = plane.Buffer.ToArray();
            int width = (int)bitmap.Dimensions.Width;
            int height = (int)bitmap.Dimensions.Height;
            for (int y = 0; y < height; y++)
            {
                int row = y * (int)plane.Pitch;
                for (int x = 0; x < width; x++)
                {
                    if (test(x, y))
                    {
                        bytes[row + x * 4 + 3] = alpha;
                    }
                }
            }
            bytes.CopyTo(plane.Buffer);
        }
    }
}
