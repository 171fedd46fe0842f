// Stand-in for the imaging library's transforms (Lumia.Imaging.Transforms): filters that crop and scale the image.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging.Transforms
{
    /// <summary>
    /// Keeps the part of the image inside its rect: pixels, the edges rounded and clipped to the image.
    /// </summary>
    public sealed class CropFilter : IFilter, IResizingFilter
    {
        private readonly Rect m_cropRegion;

        public CropFilter(Rect cropRegion)
        {
            m_cropRegion = cropRegion;
        }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            var effect = (FilterEffect)filterEffect;
            BgraImage image = effect.Image;
            int left = Clip(m_cropRegion.Left, image.Width), top = Clip(m_cropRegion.Top, image.Height);
            Size size = OutputSize(image.Size);
            var cropped = new BgraImage((int)size.Width, (int)size.Height);
            for (int y = 0; y < cropped.Height; y++)
            {
                Array.Copy(image.Pixels, (top + y) * image.Width + left, cropped.Pixels, y * cropped.Width, cropped.Width);
            }
            effect.Image = cropped;
        }

        /// <summary>
        /// The image is cropped when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        Size IResizingFilter.GetOutputSize(Size inputSize)
        {
            return OutputSize(inputSize);
        }

        private Size OutputSize(Size inputSize)
        {
            int width = (int)inputSize.Width, height = (int)inputSize.Height;
            int left = Clip(m_cropRegion.Left, width), top = Clip(m_cropRegion.Top, height);
            return new Size(Math.Max(left, Clip(m_cropRegion.Right, width)) - left, Math.Max(top, Clip(m_cropRegion.Bottom, height)) - top);
        }

        /// <summary>
        /// A row or column edge, rounded, from 0 to the image's length.
        /// </summary>
        private static int Clip(double position, int length)
        {
            return (int)Math.Max(0, Math.Min(length, Math.Round(position)));
        }
    }

    /// <summary>
    /// Resamples the image by its factor, to the rounded width and height: each pixel the average
    /// of the pixels it covers (the nearest one when scaling up).
    /// </summary>
    public sealed class ScaleFilter : IFilter, IResizingFilter
    {
        private readonly double m_scale;

        public ScaleFilter(double scale)
        {
            m_scale = scale;
        }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            var effect = (FilterEffect)filterEffect;
            Size size = OutputSize(effect.Image.Size);
            effect.Image = Averaged(effect.Image, (int)size.Width, (int)size.Height);
        }

        /// <summary>
        /// The image is scaled when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        Size IResizingFilter.GetOutputSize(Size inputSize)
        {
            return OutputSize(inputSize);
        }

        private Size OutputSize(Size inputSize)
        {
            return new Size(Math.Max(1, Math.Round(inputSize.Width * m_scale)), Math.Max(1, Math.Round(inputSize.Height * m_scale)));
        }

        private static BgraImage Averaged(BgraImage image, int width, int height)
        {
            var scaled = new BgraImage(width, height);
            for (int y = 0; y < height; y++)
            {
                int top = y * image.Height / height, bottom = Math.Max(top + 1, (y + 1) * image.Height / height);
                for (int x = 0; x < width; x++)
                {
                    int left = x * image.Width / width, right = Math.Max(left + 1, (x + 1) * image.Width / width);
                    var sums = new long[4];
                    for (int sourceY = top; sourceY < bottom; sourceY++)
                    {
                        for (int sourceX = left; sourceX < right; sourceX++)
                        {
                            uint pixel = image.Pixels[sourceY * image.Width + sourceX];
                            for (int channel = 0; channel < 4; channel++)
                            {
                                sums[channel] += (pixel >> (channel * 8)) & 0xff;
                            }
                        }
                    }
                    long count = (bottom - top) * (right - left);
                    uint average = 0;
                    for (int channel = 0; channel < 4; channel++)
                    {
                        average |= (uint)((sums[channel] + count / 2) / count) << (channel * 8);
                    }
                    scaled.Pixels[y * width + x] = average;
                }
            }
            return scaled;
        }
    }
}
