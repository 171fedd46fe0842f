using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Lumia.Imaging;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    /// <summary>
    /// Splits a picture into the areas of its dominant colours, and lets each area's colour
    /// through the colour-pop editing mask or greys it again.
    /// </summary>
    public static class DominantColorsSegmenter
    {
        /// <summary>
        /// A pixel belongs to a dominant colour whose hue is at most this many degrees from its own.
        /// </summary>
        private const double MaxHueDistance = 30;

        /// <summary>
        /// A Bgra8888 mask of the picture's size in which each pixel holds the ColorArgb of the
        /// dominant colour it belongs to, or 0: a pixel that is neither grey nor black belongs to
        /// the colour nearest to it in hue (the first of equally near ones), if that is within 30
        /// degrees.
        /// </summary>
        public static Bitmap CreateSegmentationMask(Bitmap bgraSource, IEnumerable<HsvColor> dominantColors)
        {
            HsvColor[] colors = dominantColors.ToArray();
            uint[] pixels = BitmapUtils.GetPixels(bgraSource);
            var labels = new uint[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                var pixel = new HsvColor(pixels[i]);
                if (!pixel.IsChromatic)
                {
                    continue;
                }

                double nearest = double.MaxValue;
                foreach (HsvColor color in colors)
                {
                    double distance = HsvColor.HueDistance(pixel.Hue, color.Hue);
                    if (distance <= MaxHueDistance && distance < nearest)
                    {
                        nearest = distance;
                        labels[i] = color.ColorArgb;
                    }
                }
            }

            var bytes = new byte[labels.Length * 4];
            System.Buffer.BlockCopy(labels, 0, bytes, 0, bytes.Length);
            var mask = new Bitmap(bgraSource.Dimensions, ColorMode.Bgra8888);
            bytes.CopyTo(mask.Buffers[0].Buffer);
            return mask;
        }

        /// <summary>
        /// Lets the colour through the editing mask (makes it transparent) wherever the
        /// segmentation mask holds the given colour.
        /// </summary>
        public static void SelectDominantColor(Bitmap segmentationMask, HsvColor color, Bitmap editingMask)
        {
            SetAlpha(segmentationMask, color, editingMask, 0);
        }

        /// <summary>
        /// Shows the grey again in the editing mask (makes it opaque) wherever the segmentation
        /// mask holds the given colour.
        /// </summary>
        public static void UnselectDominantColor(Bitmap segmentationMask, HsvColor color, Bitmap editingMask)
        {
            SetAlpha(segmentationMask, color, editingMask, 255);
        }

        private static void SetAlpha(Bitmap segmentationMask, HsvColor color, Bitmap editingMask, byte alpha)
        {
            uint[] labels = BitmapUtils.GetPixels(segmentationMask);
            int width = (int)segmentationMask.Dimensions.Width;
            BitmapUtils.SetAlpha(editingMask, alpha, (x, y) => labels[y * width + x] == color.ColorArgb);
        }
    }
}
