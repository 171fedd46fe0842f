// Stand-in for the imaging library's red-eye removal (Lumia.Imaging.Adjustments.RedEyeRemovalFilter): finds a red pupil in each eye area and neutralises it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging.Adjustments
{
    /// <summary>
    /// What a red pupil's pixels become.
    /// </summary>
    public enum RedEyeRemovalMode
    {
        /// <summary>A pale pink: their grey (the mean of green and blue) lifted 60% of the way to white, red a further 30% of the way.</summary>
        Pale,
        /// <summary>Their grey, the mean of green and blue, in all three channels.</summary>
        ReplaceRedWithGray,
    }

    /// <summary>
    /// In each eye area (a rect of the image in fractions 0..1 of its width and height), finds the
    /// strongly red pixels: red at least 1.8 times the larger of green and blue, and 50 above it.
    /// The largest 8-connected blob of them is the pupil when it has at least 6 pixels and 0.5% of
    /// the area's. The pupil's pixels get the mode's colour; the area's pixels up to 2 pixels
    /// around the pupil get a part of it, by their redness ρ = (red − max(green, blue)) / red:
    /// none up to 0.3, all from 0.5. Areas are read from the image as it came to the filter.
    /// </summary>
    public sealed class RedEyeRemovalFilter : IFilter
    {
        private const double RedFactor = 1.8;
        private const int RedMargin = 50;
        private const int MinimumPupilPixels = 6;
        private const double MinimumPupilShare = 0.005;
        private const int FringeWidth = 2;
        private const double FringeLowRedness = 0.3;
        private const double FringeFullRedness = 0.5;

        public RedEyeRemovalFilter()
        {
            EyeAreas = new Rect[0];
            DetectedEyes = new Rect[0];
        }

        public RedEyeRemovalFilter(IReadOnlyList<Rect> eyeAreas, RedEyeRemovalMode mode)
            : this()
        {
            EyeAreas = eyeAreas;
            Mode = mode;
        }

        public RedEyeRemovalMode Mode { get; set; }

        public IReadOnlyList<Rect> EyeAreas { get; set; }

        /// <summary>
        /// The pupils found by the last application, one for each eye area that had one: each its
        /// bounding box, in fractions of the image like the eye areas.
        /// </summary>
        public IReadOnlyList<Rect> DetectedEyes { get; private set; }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            var effect = (FilterEffect)filterEffect;
            BgraImage image = effect.Image;
            var result = new BgraImage(image.Width, image.Height);
            Array.Copy(image.Pixels, result.Pixels, image.Pixels.Length);
            var detected = new List<Rect>();
            foreach (Rect area in EyeAreas ?? new Rect[0])
            {
                Rect? pupil = RemoveRedPupil(image, result, area);
                if (pupil.HasValue)
                {
                    detected.Add(pupil.Value);
                }
            }
            effect.Image = result;
            DetectedEyes = detected;
        }

        /// <summary>
        /// The image is changed when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        /// <summary>
        /// Neutralises the red pupil in the area of the image, writing the result; its bounding box
        /// in fractions of the image, or null where the area has none.
        /// </summary>
        private Rect? RemoveRedPupil(BgraImage image, BgraImage result, Rect area)
        {
            int left = Inside(Math.Floor(area.Left * image.Width), image.Width);
            int top = Inside(Math.Floor(area.Top * image.Height), image.Height);
            int right = Inside(Math.Ceiling(area.Right * image.Width), image.Width);
            int bottom = Inside(Math.Ceiling(area.Bottom * image.Height), image.Height);
            int width = right - left, height = bottom - top;
            if (width <= 0 || height <= 0)
            {
                return null;
            }

            var red = new bool[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    red[y * width + x] = IsStronglyRed(image.Pixels[(top + y) * image.Width + left + x]);
                }
            }
            List<int> pupil = LargestBlob(red, width, height);
            if (pupil.Count < Math.Max(MinimumPupilPixels, MinimumPupilShare * width * height))
            {
                return null;
            }

            var weights = new double[width * height];
            int minX = width, minY = height, maxX = -1, maxY = -1;
            foreach (int index in pupil)
            {
                int x = index % width, y = index / width;
                minX = Math.Min(minX, x);
                minY = Math.Min(minY, y);
                maxX = Math.Max(maxX, x);
                maxY = Math.Max(maxY, y);
                for (int fringeY = Math.Max(0, y - FringeWidth); fringeY <= Math.Min(height - 1, y + FringeWidth); fringeY++)
                {
                    for (int fringeX = Math.Max(0, x - FringeWidth); fringeX <= Math.Min(width - 1, x + FringeWidth); fringeX++)
                    {
                        int fringe = fringeY * width + fringeX;
                        uint pixel = image.Pixels[(top + fringeY) * image.Width + left + fringeX];
                        weights[fringe] = Math.Max(weights[fringe], FringeWeight(pixel));
                    }
                }
            }
            foreach (int index in pupil)
            {
                weights[index] = 1;
            }

            for (int i = 0; i < weights.Length; i++)
            {
                if (weights[i] > 0)
                {
                    int at = (top + i / width) * image.Width + left + i % width;
                    result.Pixels[at] = Neutralised(image.Pixels[at], weights[i]);
                }
            }
            return new Rect((double)(left + minX) / image.Width, (double)(top + minY) / image.Height,
                (double)(maxX - minX + 1) / image.Width, (double)(maxY - minY + 1) / image.Height);
        }

        private static bool IsStronglyRed(uint pixel)
        {
            uint r = PixelMapping.Red(pixel), other = Math.Max(PixelMapping.Green(pixel), PixelMapping.Blue(pixel));
            return r >= RedFactor * other && r >= other + RedMargin;
        }

        private static double FringeWeight(uint pixel)
        {
            uint r = PixelMapping.Red(pixel), other = Math.Max(PixelMapping.Green(pixel), PixelMapping.Blue(pixel));
            if (r <= other)
            {
                return 0;
            }
            double redness = (double)(r - other) / r;
            return Math.Max(0, Math.Min(1, (redness - FringeLowRedness) / (FringeFullRedness - FringeLowRedness)));
        }

        /// <summary>
        /// The pixel moved by the weight (0..1) towards the mode's colour.
        /// </summary>
        private uint Neutralised(uint pixel, double weight)
        {
            double r = PixelMapping.Red(pixel), g = PixelMapping.Green(pixel), b = PixelMapping.Blue(pixel);
            double grey = (g + b) / 2, targetRed = grey, targetOther = grey;
            if (Mode == RedEyeRemovalMode.Pale)
            {
                targetOther = grey + (255 - grey) * 0.6;
                targetRed = targetOther + (255 - targetOther) * 0.3;
            }
            return PixelMapping.Pixel(pixel, r + (targetRed - r) * weight, g + (targetOther - g) * weight, b + (targetOther - b) * weight);
        }

        /// <summary>
        /// The indices of the largest 8-connected group of set cells.
        /// </summary>
        private static List<int> LargestBlob(bool[] cells, int width, int height)
        {
            var seen = new bool[cells.Length];
            var largest = new List<int>();
            var pending = new Stack<int>();
            for (int start = 0; start < cells.Length; start++)
            {
                if (!cells[start] || seen[start])
                {
                    continue;
                }
                var blob = new List<int>();
                seen[start] = true;
                pending.Push(start);
                while (pending.Count > 0)
                {
                    int index = pending.Pop();
                    blob.Add(index);
                    int x = index % width, y = index / width;
                    for (int neighbourY = Math.Max(0, y - 1); neighbourY <= Math.Min(height - 1, y + 1); neighbourY++)
                    {
                        for (int neighbourX = Math.Max(0, x - 1); neighbourX <= Math.Min(width - 1, x + 1); neighbourX++)
                        {
                            int neighbour = neighbourY * width + neighbourX;
                            if (cells[neighbour] && !seen[neighbour])
                            {
                                seen[neighbour] = true;
                                pending.Push(neighbour);
                            }
                        }
                    }
                }
                if (blob.Count > largest.Count)
                {
                    largest = blob;
                }
            }
            return largest;
        }

        /// <summary>
        /// A row or column edge, from 0 to the image's length.
        /// </summary>
        private static int Inside(double position, int length)
        {
            return (int)Math.Max(0, Math.Min(length, position));
        }
    }
}
