// Stand-in for the imaging library's transforms (Lumia.Imaging.Transforms): filters that crop, scale and reframe the image.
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

    /// <summary>
    /// Keeps a rect of the image turned about a pivot: the output, of the rect's size (rounded),
    /// shows the area that the rect covers once the image is turned by −angle about the pivot, so
    /// its pixel at p in the image's frame (p inside the rect) is the image's at
    /// pivot + R(angle)·(p − pivot), R turning clockwise on screen for a positive angle. The pivot
    /// is given as a fraction of the rect from its top-left corner. Pixels are sampled
    /// bilinearly; beyond the image is opaque black.
    /// </summary>
    public sealed class ReframingFilter : IFilter, IResizingFilter
    {
        private const uint Black = 0xff000000;

        private readonly Rect m_reframingArea;
        private readonly double m_angleDegrees;
        private readonly Point m_pivotPoint;

        public ReframingFilter(Rect reframingArea, double angleDegrees, Point pivotPoint)
        {
            m_reframingArea = reframingArea;
            m_angleDegrees = angleDegrees;
            m_pivotPoint = pivotPoint;
        }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        public void Apply(IFilterEffect filterEffect)
        {
            var effect = (FilterEffect)filterEffect;
            effect.Image = Reframed(effect.Image);
        }

        /// <summary>
        /// The image is reframed when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }

        Size IResizingFilter.GetOutputSize(Size inputSize)
        {
            return OutputSize();
        }

        private Size OutputSize()
        {
            return new Size(Math.Max(1, Math.Round(m_reframingArea.Width)), Math.Max(1, Math.Round(m_reframingArea.Height)));
        }

        private BgraImage Reframed(BgraImage image)
        {
            Size size = OutputSize();
            var reframed = new BgraImage((int)size.Width, (int)size.Height);
            double pivotX = m_reframingArea.X + m_pivotPoint.X * m_reframingArea.Width;
            double pivotY = m_reframingArea.Y + m_pivotPoint.Y * m_reframingArea.Height;
            double angle = m_angleDegrees * Math.PI / 180, cos = Math.Cos(angle), sin = Math.Sin(angle);
            for (int y = 0; y < reframed.Height; y++)
            {
                double dy = m_reframingArea.Y + y + 0.5 - pivotY;
                for (int x = 0; x < reframed.Width; x++)
                {
                    double dx = m_reframingArea.X + x + 0.5 - pivotX;
                    double sourceX = pivotX + cos * dx - sin * dy, sourceY = pivotY + sin * dx + cos * dy;
                    reframed.Pixels[y * reframed.Width + x] = Sample(image, sourceX - 0.5, sourceY - 0.5);
                }
            }
            return reframed;
        }

        /// <summary>
        /// The image at a point between pixel centres, from the four around it.
        /// </summary>
        private static uint Sample(BgraImage image, double x, double y)
        {
            int left = (int)Math.Floor(x), top = (int)Math.Floor(y);
            double fx = x - left, fy = y - top;
            uint topLeft = Pixel(image, left, top), topRight = Pixel(image, left + 1, top);
            uint bottomLeft = Pixel(image, left, top + 1), bottomRight = Pixel(image, left + 1, top + 1);
            uint result = 0;
            for (int shift = 0; shift < 32; shift += 8)
            {
                double upper = ((topLeft >> shift) & 0xff) * (1 - fx) + ((topRight >> shift) & 0xff) * fx;
                double lower = ((bottomLeft >> shift) & 0xff) * (1 - fx) + ((bottomRight >> shift) & 0xff) * fx;
                result |= (uint)Math.Round(upper * (1 - fy) + lower * fy) << shift;
            }
            return result;
        }

        private static uint Pixel(BgraImage image, int x, int y)
        {
            if (x < 0 || y < 0 || x >= image.Width || y >= image.Height)
            {
                return Black;
            }
            return image.Pixels[y * image.Width + x];
        }
    }
}
