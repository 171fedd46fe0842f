using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Lumia.CreativeStudio.ImagingSDK.Extensions.Native;
using Lumia.Imaging;
using Windows.Storage.Streams;
using Point = System.Windows.Point;
using Size = Windows.Foundation.Size;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Drives the background blur: splits the picture into a sharp foreground and a blurred
    /// background from the user's scribbles, lets the split be edited with a brush, and hands it
    /// to the pipeline. The segmentation mask is Gray8, 255 for the foreground and 0 for the
    /// background; the editing mask shows the background in the mask colour and the rest
    /// transparent.
    /// </summary>
    public class BlurBackgroundController : IDisposable
    {
        private const byte Foreground = 255;
        private const byte Background = 0;

        /// <summary>
        /// How many colour differences there are between two pixels: the largest difference of
        /// their red, green or blue, 0 to 255.
        /// </summary>
        private const int Levels = 256;

        private readonly FiltersPipelineController _filtersPipelineController;
        private int _foregroundColor;
        private int _backgroundColor;
        private uint[] _pixels;
        private Size _size;

        /// <param name="filtersPipelineController">The pipeline that shows the blur.</param>
        public BlurBackgroundController(FiltersPipelineController filtersPipelineController)
        {
            _filtersPipelineController = filtersPipelineController;
        }

        /// <summary>
        /// Decodes the picture at the pipeline's preview size, at which the masks are made, and
        /// keeps the colours in which the scribbles mark the foreground and the background.
        /// </summary>
        public async Task InitializeAsync(Windows.UI.Color foreground, Windows.UI.Color background, IBuffer jpeg, CancellationToken token)
        {
            Size size = _filtersPipelineController.OutputSize;
            using (Bitmap bitmap = await ImageProcessing.RenderImageToBitmap(jpeg, size, ColorMode.Bgra8888, token))
            {
                token.ThrowIfCancellationRequested();
                _pixels = BitmapUtils.GetPixels(bitmap);
            }
            _size = size;
            _foregroundColor = ToArgb(foreground);
            _backgroundColor = ToArgb(background);
        }

        /// <summary>
        /// Makes the effect's segmentation mask from the scribbles, a bitmap of any size over the
        /// picture whose pixels in the foreground colour or the background colour mark those parts.
        /// Each part grows from its scribbles over the picture, a pixel going to the part that
        /// reaches it crossing the weakest colour edge (a watershed from the scribbles), so that the
        /// two meet along the strongest edges between them. Throws when the scribbles do not mark
        /// both parts.
        /// </summary>
        public async Task GenerateSegmentationMaskAsync(DepthOfFieldEffectInfo info, WriteableBitmap scribbles)
        {
            var mask = new byte[_pixels.Length];
            var seeded = new bool[_pixels.Length];
            bool hasForeground = false, hasBackground = false;
            int width = (int)_size.Width, height = (int)_size.Height;
            int[] marks = scribbles.Pixels;
            for (int y = 0; y < scribbles.PixelHeight; y++)
            {
                for (int x = 0; x < scribbles.PixelWidth; x++)
                {
                    int mark = marks[y * scribbles.PixelWidth + x];
                    int index = y * height / scribbles.PixelHeight * width + x * width / scribbles.PixelWidth;
                    if (mark == _foregroundColor)
                    {
                        mask[index] = Foreground;
                        seeded[index] = true;
                        hasForeground = true;
                    }
                    else if (mark == _backgroundColor)
                    {
                        mask[index] = Background;
                        seeded[index] = true;
                        hasBackground = true;
                    }
                }
            }
            if (!hasForeground || !hasBackground)
            {
                throw new InvalidOperationException("The scribbles must mark both the foreground and the background.");
            }

            uint[] pixels = _pixels;
            await Task.Run(() => Segment(pixels, width, height, mask, seeded));
            info.Scribbles = scribbles;
            info.SegmentationMask = ImageProcessing.PixelDataToGray8Bitmap(_size, mask);
        }

        /// <summary>
        /// Makes the effect's editing mask from its segmentation mask: the background in the mask
        /// colour, the foreground transparent.
        /// </summary>
        public static void GenerateEditingMask(DepthOfFieldEffectInfo info, int maskColor)
        {
            info.EditingMask = ImageProcessing.CreateEditingMask(maskColor, (int)info.MaskWidth, (int)info.MaskHeight, 0, info.GetMaskData());
        }

        /// <summary>
        /// Makes the effect's segmentation mask again from its edited editing mask: pixels in the
        /// mask colour are the background, all others the foreground. The mask counts as edited by
        /// hand from then on.
        /// </summary>
        public static void RegenerateSegmentationMask(DepthOfFieldEffectInfo info, int maskColor)
        {
            WriteableBitmap editingMask = info.EditingMask;
            byte[] mask = ImageProcessing.CreateSegmentationMaskData(editingMask.Pixels, maskColor);
            info.AddMaskData(ImageProcessing.PixelDataToGray8Bitmap(new Size(editingMask.PixelWidth, editingMask.PixelHeight), mask));
        }

        /// <summary>
        /// Brushes the stroke between two points of the control showing the picture into the
        /// editing mask in the colour given: the mask colour adds background, a transparent colour
        /// takes it away. The brush's size follows the mask's size.
        /// </summary>
        public void DrawToEditMask(DepthOfFieldEffectInfo info, Point newPoint, Point previousPoint, double controlWidth, double controlHeight, int maskColor)
        {
            ImageProcessing.DrawToMask(info.EditingMask.Pixels, info.MaskWidth, info.MaskHeight, newPoint, previousPoint,
                controlWidth, controlHeight, maskColor, new Size(info.MaskWidth, info.MaskHeight));
        }

        /// <summary>
        /// Shows the effect in the pipeline's preview, at the lens blur's preview quality.
        /// </summary>
        public void RenderPreview(DepthOfFieldEffectInfo info)
        {
            _filtersPipelineController.SetDofEffect(info, ImageProcessing.GetLensBlurPreviewQuality());
        }

        /// <summary>
        /// Hands the effect to the pipeline at the output quality the device's memory allows, as
        /// the picture is to be saved with it.
        /// </summary>
        public void RenderOutput(DepthOfFieldEffectInfo info)
        {
            _filtersPipelineController.SetDofEffect(info, ImageProcessing.GetLensBlurOutputQuality());
        }

        public void Dispose()
        {
            _pixels = null;
        }

        private static int ToArgb(Windows.UI.Color color)
        {
            return color.A << 24 | color.R << 16 | color.G << 8 | color.B;
        }

        /// <summary>
        /// Fills in the mask byte of each pixel not seeded. From the seeded pixels outwards, the
        /// pixel whose path from a seed has the smallest largest step is taken next (the first
        /// reached of equal ones), and gets that seed's part; a step is the colour difference of
        /// two side-by-side pixels.
        /// </summary>
        private static void Segment(uint[] pixels, int width, int height, byte[] mask, bool[] seeded)
        {
            var done = new bool[pixels.Length];
            var cost = new int[pixels.Length];
            var queues = new Queue<int>[Levels];
            for (int level = 0; level < Levels; level++)
            {
                queues[level] = new Queue<int>();
            }
            for (int i = 0; i < pixels.Length; i++)
            {
                cost[i] = int.MaxValue;
                if (seeded[i])
                {
                    cost[i] = 0;
                    queues[0].Enqueue(i);
                }
            }

            for (int level = 0; level < Levels; level++)
            {
                Queue<int> queue = queues[level];
                while (queue.Count > 0)
                {
                    int index = queue.Dequeue();
                    if (done[index])
                    {
                        continue;
                    }
                    done[index] = true;

                    int x = index % width;
                    int y = index / width;
                    for (int neighbour = 0; neighbour < 4; neighbour++)
                    {
                        int next = neighbour == 0 ? (x > 0 ? index - 1 : -1)
                            : neighbour == 1 ? (x < width - 1 ? index + 1 : -1)
                            : neighbour == 2 ? (y > 0 ? index - width : -1)
                            : (y < height - 1 ? index + width : -1);
                        if (next < 0 || done[next])
                        {
                            continue;
                        }

                        int nextCost = Math.Max(level, Difference(pixels[index], pixels[next]));
                        if (nextCost < cost[next])
                        {
                            cost[next] = nextCost;
                            mask[next] = mask[index];
                            queues[nextCost].Enqueue(next);
                        }
                    }
                }
            }
        }

        private static int Difference(uint pixel, uint other)
        {
            int r = Math.Abs((int)(pixel >> 16 & 0xFF) - (int)(other >> 16 & 0xFF));
            int g = Math.Abs((int)(pixel >> 8 & 0xFF) - (int)(other >> 8 & 0xFF));
            int b = Math.Abs((int)(pixel & 0xFF) - (int)(other & 0xFF));
            return Math.Max(r, Math.Max(g, b));
        }
    }
}
