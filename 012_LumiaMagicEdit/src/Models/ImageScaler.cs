using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Lumia.Imaging;
using Lumia.Imaging.Transforms;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.MagicEdit.Models
{
    /// <summary>
    /// Crops and scales down JPEG images.
    /// </summary>
    public class ImageScaler : IImageScaler
    {
        /// <summary>
        /// Target sizes of about 5 MP for the 4:3 and 16:9 aspects.
        /// </summary>
        private static readonly Size Low4By3PhotoResolution = new Size(2592, 1944);
        private static readonly Size Low16By9PhotoResolution = new Size(3072, 1728);
        
        private const int DefaultTargetMegaPixels = 5;
        private const double DefaultScaleStep = 0.25;
        private const int Mega = 1000000;

        public async Task<byte[]> ScaleAsync(byte[] image, Rect normalizedCropRect)
        {
            if (image == null)
            {
                throw new InvalidOperationException("Image data must not be null.");
            }

            // Only the right and bottom edges are checked against 1; negative width or height is
            // not rejected here.
            if (normalizedCropRect.X < 0.0
                || normalizedCropRect.Y < 0.0
                || 1.0 < (normalizedCropRect.X + normalizedCropRect.Width)
                || 1.0 < (normalizedCropRect.Y + normalizedCropRect.Height))
            {
                throw new ArgumentException("all cornerns of rect must be in [0.0, 1.0]");
            }

            byte[] buffer = null;

            using (var source = new BufferImageSource(image.AsBuffer()))
            {
                ImageProviderInfo info = await source.GetInfoAsync();
                var imageSize = info.ImageSize;
                var filters = new List<IFilter>();

                // A full-frame rect skips cropping, so the crop size replaces the image size only
                // when a crop applies.
                if (normalizedCropRect.X != 0.0 || normalizedCropRect.Y != 0.0
                    || normalizedCropRect.Width != 1.0 || normalizedCropRect.Height != 1.0)
                {
                    // rct is not plain
                    var cropRect = normalizedCropRect;
                    cropRect.X *= imageSize.Width;
                    cropRect.Y *= imageSize.Height;
                    cropRect.Width *= imageSize.Width;
                    cropRect.Height *= imageSize.Height;
                    imageSize.Width = cropRect.Width;
                    imageSize.Height = cropRect.Height;
                    filters.Add(new CropFilter(cropRect));
                }

                // DECIDE SCALE (DOWN) RATIO
                double scaleRatio = 1.0;
                // An exact aspect match scales straight to the target: 6144x3456 gives ratio 2 and
                // 3072x1728 output. Portrait sizes match the swapped checks.
                if (imageSize.Width / Low16By9PhotoResolution.Width == imageSize.Height / Low16By9PhotoResolution.Height)
                {
                    scaleRatio = imageSize.Width / Low16By9PhotoResolution.Width;
                }
                else if (imageSize.Width / Low16By9PhotoResolution.Height == imageSize.Height / Low16By9PhotoResolution.Width)
                {
                    scaleRatio = imageSize.Width / Low16By9PhotoResolution.Height;
                }
                else if (imageSize.Width / Low4By3PhotoResolution.Width == imageSize.Height / Low4By3PhotoResolution.Height)
                {
                    scaleRatio = imageSize.Width / Low4By3PhotoResolution.Width;
                }
                else if (imageSize.Width / Low4By3PhotoResolution.Height == imageSize.Height / Low4By3PhotoResolution.Width)
                {
                    scaleRatio = imageSize.Width / Low4By3PhotoResolution.Height;
                }
                else
                {
                    int pixels = int.MaxValue;
                    // Other sizes grow the ratio in steps of 0.25 until the pixel count rounds to
                    // 5 MP or less: 4000x3000 needs 1.75, giving about 3.9 MP.
                    while (pixels > DefaultTargetMegaPixels)
                    {
                        pixels = (int)Math.Round(imageSize.Width * imageSize.Height / (Mega * scaleRatio * scaleRatio));
                        if (pixels > DefaultTargetMegaPixels)
                        {
                            scaleRatio += DefaultScaleStep;
                        }
                    }
                }

                // Ratios at or below 1 mean the image is already at or under the target, so it is
                // never scaled up.
                if (!(scaleRatio <= 1.0))
                {
                    filters.Add(new ScaleFilter(1 / scaleRatio));
                }

                // With no crop and no scaling the input array itself is returned, not a copy.
                if (filters.Count == 0)
                {
                    // nothing to do, return original image
                    buffer = image;
                }
                else
                {
                    using (var effect = new FilterEffect(source))
                    {
                        effect.Filters = filters;
                        using (var renderer = new JpegRenderer(effect))
                        {
                            IBuffer ibuffer = await renderer.RenderAsync();
                            buffer = ibuffer.ToArray();
                        }
                    }
                }
            }

            return buffer;
        }
    }
}
