using System;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    /// <summary>
    /// Brush strokes on the colour-pop editing mask, and the blend mask made from it.
    /// </summary>
    public static class DrawingHelper
    {
        /// <summary>
        /// A new Gray8 colour-pop blend mask holding the alpha of each pixel of the editing mask:
        /// 255 where it shows the grey copy, 0 where it keeps the colour. The blend mask in use was
        /// put into the editing mask when that was made (BitmapUtils.SetPixelsTransparent), so the
        /// editing mask alone gives the new one; it is a new bitmap, so the pipeline sees a change.
        /// </summary>
        public static Bitmap CreateBlendMask(Bitmap blendMask, Bitmap editingMask)
        {
            uint[] pixels = BitmapUtils.GetPixels(editingMask);
            var alpha = new byte[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                alpha[i] = (byte)(pixels[i] >> 24);
            }
            return ImageProcessing.PixelDataToGray8Bitmap(editingMask.Dimensions, alpha);
        }

        /// <summary>
        /// Brushes the stroke from (lastX, lastY) to (x, y), in mask pixels, with the given alpha:
        /// 0 lets the colour through, 255 shows the grey again. The brush's radius is the pipeline's
        /// brush size for the mask divided by the zoom level, so that it looks the same size on the
        /// screen at any zoom; it is at least a pixel.
        /// </summary>
        public static void EditBuffer(Bitmap mask, int x, int y, int lastX, int lastY, byte alpha, double zoomLevel)
        {
            double radius = Math.Max(1, ImageProcessing.CalculateBrushSize(mask.Dimensions) / zoomLevel);
            double dx = x - lastX;
            double dy = y - lastY;
            double lengthSquared = dx * dx + dy * dy;

            BitmapUtils.SetAlpha(mask, alpha, (px, py) =>
            {
                if (px < Math.Min(x, lastX) - radius || px > Math.Max(x, lastX) + radius ||
                    py < Math.Min(y, lastY) - radius || py > Math.Max(y, lastY) + radius)
                {
                    return false;
                }

                // The nearest point of the stroke, as a fraction of the way from its start.
                double t = lengthSquared == 0 ? 0 : ((px - lastX) * dx + (py - lastY) * dy) / lengthSquared;
                t = Math.Max(0, Math.Min(1, t));
                double ox = px - (lastX + t * dx);
                double oy = py - (lastY + t * dy);
                return ox * ox + oy * oy <= radius * radius;
            });
        }
    }
}
