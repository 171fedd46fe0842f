using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage.Streams;
using Lumia.Metadata;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Size helpers that keep pipeline images near one megapixel, with even dimensions of at least
    /// 2.
    /// </summary>
    public class ImageUtils
    {
        public const long OneMpx = 1000000;

        /// <summary>
        /// Fix output size, so it will be never bigger than OneMpx
        /// </summary>
        public static Windows.Foundation.Size TrimImageSizeForPipeline(Windows.Foundation.Size imageSize)
        {
            return TrimSizeToMpx(imageSize, OneMpx);
        }

        public static Size TrimSizeToMpx(Size imageSize, long desiredPictureSizeMpx)
        {
            Size trimmedImageSize = imageSize;
            // The check below compares against a fixed 1,000,000, not desiredPictureSizeMpx. A
            // larger target never enlarges anything, and a smaller one applies only above
            // 1,000,000 pixels.
            var origSqMpx = (imageSize.Height * imageSize.Width);

            if (origSqMpx > OneMpx) //if the output image size increases over 1MPx...
            {
                // The square root keeps the aspect ratio. For example, 4000x3000 (12,000,000
                // pixels) scales by about 0.2887 to about 1155x866, which rounds to 1154x866.
                var scaleFactor = Math.Sqrt(desiredPictureSizeMpx / origSqMpx); //we get a scalefactor
                trimmedImageSize = new Size(imageSize.Width * scaleFactor, imageSize.Height * scaleFactor); //we fix the image size
            }
            return RoundToEven(trimmedImageSize);
        }

        private static Windows.Foundation.Size RoundToEven(Windows.Foundation.Size size)
        {
            return new Windows.Foundation.Size(RoundToEven(size.Width), RoundToEven(size.Height));
        }

        /// <summary>
        /// Odd values are lowered to the next even number, except 1, which rises to 2. Values of 0
        /// and below stay 0 or negative even numbers.
        /// </summary>
        private static double RoundToEven(double val)
        {
            var roundedVal = (int)Math.Round(val, MidpointRounding.ToEven);
            if (roundedVal % 2 != 0)
            {
                // pipeline fails if we generate 1 pixel image so always add to image size
                if (roundedVal - 1 == 0)
                {
                    return roundedVal + 1;
                }

                return roundedVal - 1;
            }
            return roundedVal;
        }

        /// <summary>
        /// Get size of image with so that it is within 1MPIX
        /// </summary>
        /// <param name="masterImageSize">master size</param>
        /// <returns>fixed image size</returns>
        public static Windows.Foundation.Size CalculateImageSizeForImageViewer(Windows.Foundation.Size masterImageSize)
        {
            Windows.Foundation.Size size = TrimImageSizeForPipeline(masterImageSize);
            return size;
        }

        /// <summary>
        /// Get size of image with so that it is within 1MPIX
        /// </summary>
        /// <param name="inputBuffer">input image</param>
        /// <returns>fixed image size</returns>
        public static Windows.Foundation.Size CalculateImageSizeForImageViewer(IBuffer inputBuffer)
        {
            // The buffer is copied to an array so the metadata service can read the encoded image
            // header for its size.
            var fileData = inputBuffer.ToArray();
            Windows.Foundation.Size imageSize = MetadataService.GetImageSize(fileData);
            return TrimImageSizeForPipeline(imageSize);
        }
    }
}
