using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Windows.Foundation;
using Windows.Storage.Streams;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;
using Lumia.CreativeStudio.ImagingSDK.Extensions.Native;
using Lumia.Imaging;
using Lumia.Imaging.Adjustments;
using Lumia.Imaging.Transforms;
using AspectRatio = Lumia.CreativeStudio.FiltersPipeline.AspectRatio;
using Point = System.Windows.Point;
using SizeF = System.Windows.Size;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Static helpers for reframing, JPEG conversion, colour-pop mask building and painting, and
    /// lens blur quality; the class holds no state.
    /// </summary>
    public static class ImageProcessing
    {
        /// <summary>
        /// Regular full output quality of lens blur: 1.0
        /// </summary>
        private const double LensBlurFullOutputQuality = 1.0;

        /// <summary>
        /// Raised output quality on device what has low (or mid level) memory: 0.5
        /// </summary>
        private const double LensBlurOutputQualityForMidMemoryDevice = 0.5;

        /// <summary>
        /// Lowest output quality used for preview images: 0.25
        /// </summary>
        private const double LensBlurPreviewQuality = 0.25;

        #region Reframe

        /// <summary>
        /// Utility method to read picture, crop it and save it to file
        /// </summary>
        /// <param name="rotationDegrees">
        /// reframing filter rotation
        /// </param>
        /// <param name="cropArea">
        /// reframing filter selected area
        /// </param>
        /// <param name="outputSize">
        /// reframing filter output picture size
        /// </param>
        /// <param name="masterImageData">
        /// real data of master image
        /// </param>
        /// <param name="pivotRotationPoint">rotation point</param>
        /// <param name="token">cancellation token</param>
        public static async Task<IBuffer> ReframeFileAsync(double rotationDegrees,
            Windows.Foundation.Rect cropArea,
            Windows.Foundation.Size outputSize,
            byte[] masterImageData,
            Windows.Foundation.Point pivotRotationPoint,
            CancellationToken token)
        {
            using (var imageSource = new BufferImageSource(masterImageData.AsBuffer()))
            using (var effect = new FilterEffect(imageSource))
            using (var renderer = new JpegRenderer(effect))
            {
                // Apply filter
                effect.Filters = new IFilter[] {new ReframingFilter(cropArea, rotationDegrees, pivotRotationPoint)};
                // Set output size
                renderer.Size = outputSize;
                // The token only cancels the wait on the returned task; it is passed to AsTask,
                // not to the renderer.
                return await renderer.RenderAsync().AsTask(token).ConfigureAwait(false);
            }
        }

        public static async Task<byte[]> ConvertDataToJpeg(byte[] imageData,
            Windows.Foundation.Size imageSize,
            CancellationToken token)
        {
            using (var imageSource = new BufferImageSource(imageData.AsBuffer()))
            using (var jpegRenderer = new JpegRenderer(imageSource)
            {
                Size = imageSize
            })
            {
                // ConfigureAwait(false) lets the rest of the method run off the calling thread, so
                // the caller must switch back before touching UI objects with the result.
                IBuffer buffer = await jpegRenderer.RenderAsync().AsTask(token).ConfigureAwait(false);

                // A cancellation that arrives after rendering finishes still throws here, so no
                // array is returned for a cancelled request.
                token.ThrowIfCancellationRequested();

                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Render image in buffer to Bitmap.
        /// </summary>
        /// <param name="buffer">Buffer with image data.</param>
        /// <param name="targetSize">Size of the resulting image.</param>
        public static async Task<Bitmap> RenderImageToBitmap(IBuffer buffer, Windows.Foundation.Size targetSize,
            ColorMode colorMode, CancellationToken token)
        {
            // The bitmap is allocated at targetSize in colorMode, so the renderer scales the
            // source to fit it.
            Bitmap bitmap = new Bitmap(targetSize, colorMode);

            using (var imageSource = new BufferImageSource(buffer))
            using (var renderer = new BitmapRenderer(imageSource)
            {
                Bitmap = bitmap
            })
            {
                return await renderer.RenderAsync().AsTask(token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Converts radians to degrees, e.g. a roiAngle of pi/2 gives 90.0.
        /// </summary>
        public static double GetRotationDegrees(float roiAngle)
        {
            // Multiplying by 180/pi keeps the result as a double, so the float input loses no
            // further precision.
            return roiAngle * (180.0 / Math.PI);
        }

        /// <summary>
        /// roiCenter and roiSize are fractions of imageSize in the range 0..1. The region's centre
        /// is rotated by -roiAngle around the image centre, and the rectangle is built around the
        /// rotated centre in pixels.
        /// </summary>
        public static Windows.Foundation.Rect GetCropRect(float roiAngle, Windows.Foundation.Point roiCenter,
            Windows.Foundation.Size roiSize, Windows.Foundation.Size imageSize, out Windows.Foundation.Point pivotRotationPoint)
        {
            //prepare rotation matrix
            double cosA = Math.Cos(-roiAngle);
            // The negated angle undoes the region's rotation, so the crop rectangle is
            // axis-aligned in the rotated frame.
            double sinA = Math.Sin(-roiAngle);

            //size of roi
            Windows.Foundation.Size size = new Windows.Foundation.Size
            {
                Width = roiSize.Width * imageSize.Width,
                Height = roiSize.Height * imageSize.Height,
            };

            //roi's center
            Windows.Foundation.Point center = new Windows.Foundation.Point
            {
                X = roiCenter.X * imageSize.Width,
                Y = roiCenter.Y * imageSize.Height
            };

            //vector between roi's and image's center
            double dirX = center.X - imageSize.Width / 2.0;
            // The offset is taken from the image centre because the rotation turns around that
            // centre.
            double dirY = center.Y - imageSize.Height / 2.0;

            // rotated vector
            var dirRotX = cosA * dirX - sinA * dirY;
            // Standard 2D rotation, e.g. for an angle of 0 the offset is unchanged and the
            // rectangle is the unrotated region.
            var dirRotY = sinA * dirX + cosA * dirY;

            //new center point
            Windows.Foundation.Point rotatedCenter = new Windows.Foundation.Point
            {
                X = dirRotX + imageSize.Width / 2,
                Y = dirRotY + imageSize.Height / 2
            };

            // calculate the rectangle
            Windows.Foundation.Rect rect = new Windows.Foundation.Rect
            {
                Width = size.Width,
                Height = size.Height,
                X = rotatedCenter.X - size.Width / 2,
                Y = rotatedCenter.Y - size.Height / 2
            };

            // pivotRotationPoint returns top left corner point of image
            pivotRotationPoint = new Windows.Foundation.Point
            {
                X = (imageSize.Width / 2 - rect.Left) / rect.Width,
                Y = (imageSize.Height / 2 - rect.Top) / rect.Height
            };

            // pivotRotationPoint is the image centre given as a fraction of the rectangle's size,
            // measured from its top-left corner. A zero-sized region divides by zero and gives an
            // infinite or NaN pivot.
            return rect;
        }

        /// <summary>
        /// Get output size that is close to 5Mpx and preserves given aspect ratio
        /// </summary>
        public static Windows.Foundation.Size GetReframingOutputSize(Windows.Foundation.Size roiSize, Windows.Foundation.Size imageSize)
        {
            // The aspect ratio is taken from the region in image pixels, so the output keeps the
            // crop's shape rather than the full image's.
            var aspectRatio = AspectRatioHelper.GetAspectRatio(imageSize, roiSize);
            var result = AspectRatioHelper.TransformImageSizeByRoi(imageSize, roiSize);
            var reframingOutputSize = AspectRatioHelper.Get5MpxSize(aspectRatio, result);
            return reframingOutputSize;
        }
        #endregion

        #region Mask drawing and creation

        /// <summary>
        /// maskData must be at least as long as the bitmap's pixel array. A zero entry becomes
        /// fully transparent white (alpha 0); anything else becomes opaque white.
        /// </summary>
        public static WriteableBitmap GenerateColorPopEditingMask(WriteableBitmap outputImage, byte[] maskData)
        {
            for (int i = 0; i < outputImage.Pixels.Length; ++i)
            {
                if (maskData[i] == 0)
                {
                    outputImage.Pixels[i] = 0x00FFFFFF;
                }
                else
                {
                    // unchecked is required because 0xFFFFFFFF is out of range for int; the cast
                    // gives -1, which is opaque white.
                    outputImage.Pixels[i] = unchecked((int)0xFFFFFFFF);
                }
            }
            return outputImage;
        }

        /// <summary>
        /// This reverses GenerateColorPopEditingMask: transparent pixels write 0 and all others
        /// write 1, so the values are 0/1 rather than the 0/255 of CreateSegmentationMaskData.
        /// </summary>
        public static void UpdateColorPopEditingMask(byte[] maskData, WriteableBitmap editMask)
        {
            for (int i = 0; i < editMask.Pixels.Length; ++i)
            {
                if (IsPixelTransparent(editMask.Pixels[i]))
                {
                    maskData[i] = 0;
                }
                else
                {
                    maskData[i] = 1;
                }
            }
        }

        /// <summary>
        /// Pixels exactly equal to maskColor become 0 and every other pixel becomes 255. The match
        /// is exact, so a maskColor that differs only in alpha does not match.
        /// </summary>
        public static byte[] CreateSegmentationMaskData(int[] pixels, int maskColor)
        {
            byte[] maskData = new byte[pixels.Length];
            for (int i = 0; i < maskData.Length; i++)
            {
                if (pixels[i] == maskColor)
                {
                    maskData[i] = 0;
                }
                else
                {
                    maskData[i] = 255;
                }
            }
            return maskData;
        }

        /// <summary>
        /// This method gets full size information and returns editmask that is of correct size.
        /// Because of potential ratio mismatch, it will contain empty lines/columns.
        /// </summary>
        /// <param name="emptyBitCount">Count of empty bits in send metadata</param>
        public static WriteableBitmap CreateEditingMask(int maskColor, int width, int height, long emptyBitCount, byte[] data)
        {
            // data holds one byte per source pixel. When emptyBitCount is above zero, each row of
            // data is followed by emptyBitCount padding bytes that are skipped.
            uint pixelIndex = 0;
            uint currentWidth = 0;
            uint successiveEmptyBits = 0;
            WriteableBitmap mask = new WriteableBitmap(width, height);

            // With padding, data is walked row by row. After width pixels, emptyBitCount bytes are
            // skipped before currentWidth resets.
            if (emptyBitCount > 0)
            {
                foreach (byte bit in data)
                {
                    // The int width is compared as a long here, because currentWidth is a uint.
                    if (currentWidth < width)
                    {
                        SetMaskPixel(maskColor, bit, mask, pixelIndex);
                        ++pixelIndex;
                        ++currentWidth;
                    }
                    else
                    {
                        // we've reached the end of the row, need to skip remaining empty bits and start over
                        if (successiveEmptyBits == emptyBitCount - 1)
                        {
                            currentWidth = 0;
                            successiveEmptyBits = 0;
                        }
                        else
                        {
                            ++successiveEmptyBits;
                        }
                    }
                }
            }
            else
            {
                // Without padding, data is copied one-to-one, so it must not be longer than
                // width*height or the pixel index overruns.
                foreach (byte bit in data)
                {
                    SetMaskPixel(maskColor, bit, mask, pixelIndex);
                    ++pixelIndex;
                }
            }

            return mask;
        }

        /// <summary>
        /// Size of the brush calculated based on image size for the pipeline.
        /// </summary>
        /// <param name="outputSize">Size of the current image, eg. image size in <see cref="ReframingSubToolController"/> or <see cref="SequenceImagePipelineManager"/>.</param>
        /// <returns>Calculated brush size.</returns>
        public static int CalculateBrushSize(Windows.Foundation.Size outputSize)
        {
            // The brush is scaled from the longer side, so portrait and landscape images of the
            // same shape get the same brush size.
            double biggerSide = outputSize.Width > outputSize.Height ? outputSize.Width : outputSize.Height;
            int brushSize;

            var aspectRatio = AspectRatioHelper.GetAspectRatio(outputSize.Width, outputSize.Height);
            switch (aspectRatio)
            {
                case AspectRatio.AspectRatio1x1:
                    brushSize = (int)Math.Round(biggerSide * 0.035);
                    break;
                case AspectRatio.AspectRatio4x3:
                    brushSize = (int)Math.Round(biggerSide * 0.025);
                    break;
                case AspectRatio.AspectRatio3x2: // brush size same as 16:9 if no specific business logic
                case AspectRatio.AspectRatio16x9:
                case AspectRatio.AspectRatioCustom:
                    brushSize = (int)Math.Round(biggerSide * 0.02);
                    break;
                default:
                    // Any AspectRatio value not listed throws, so a new enum member needs its own
                    // case here.
                    throw new NotImplementedException("Unknown aspect ratio");
            }
            return brushSize;
        }

        /// <summary>
        /// Draw in between and circles at the points making it look like a real
        /// circle and not squares.
        /// </summary>
        public static void DrawToMask(int[] pixels, uint maskWidth, uint maskHeight, 
            Point newPoint, Point previousPoint, double controlWidth, double controlHeight, 
            int maskColor, Windows.Foundation.Size outputSize)
        {
            // newPoint and previousPoint are in control coordinates. They are mapped to mask
            // pixels before drawing, and brushSize is used as the circle radius.
            var brushSize = CalculateBrushSize(outputSize);
            Point point2 = CalculatePoint(maskWidth, maskHeight, newPoint, controlWidth, controlHeight);
            Point point1 = CalculatePoint(maskWidth, maskHeight, previousPoint, controlWidth, controlHeight);
            DrawAroundPoint(pixels, maskWidth, point2, brushSize, (int)maskWidth, (int)maskHeight, maskColor); // this is the new point

            // The connecting stroke is drawn only when the previous point is on the mask. An
            // off-mask previous point, such as the first touch, paints only a dot.
            if (point1.X >= 0 && point1.X < maskWidth && point1.Y >= 0 && point1.Y < maskHeight)
            {
                DrawBetweenPoints(pixels, maskWidth, maskHeight, point2, point1, maskColor, brushSize);
            }
        }

        #endregion

        #region Resolution selection for preview

        /// <summary>
        /// ApplicationMemoryUsageLimit is in bytes. Below 200 MiB the quality is 0.25, below 300
        /// MiB it is 0.5, and otherwise it is 1.0.
        /// </summary>
        public static double GetLensBlurOutputQuality()
        {
            // very low memory device: game over for regular quality
            if (Microsoft.Phone.Info.DeviceStatus.ApplicationMemoryUsageLimit < 200 * 1024 * 1024)
            {
                return LensBlurPreviewQuality; // min quality output
            }
            // low/mid memory device: on memory crisis times, decreased quality
            if (Microsoft.Phone.Info.DeviceStatus.ApplicationMemoryUsageLimit < 300 * 1024 * 1024)
            {
                return LensBlurOutputQualityForMidMemoryDevice;
            }
            // otherwise give the best possible
            return LensBlurFullOutputQuality;
        }

        public static double GetLensBlurPreviewQuality()
        {
            return LensBlurPreviewQuality;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Fills the rectangle that runs along the segment from point2 to point1 with a width of
        /// 2*brushSize, so the end circles join without gaps. The bounding box is clipped to the
        /// mask first.
        /// </summary>
        private static void DrawBetweenPoints(int[] pixels, uint maskWidth, uint maskHeight, Point point1, Point point2,
            int maskColor, int brushSize)
        {
            //source and target pixels
            int x1 = (int)point1.X;
            int y1 = (int)point1.Y;
            int x2 = (int)point2.X;
            int y2 = (int)point2.Y;

            // calculate rectangle that includes point1 and point2 and minimal stroke of brush added
            int x = x1 - x2;
            int y = y1 - y2;
            int normX = -y;
            int normY = x;
            double sizeLine = Math.Sqrt((x) * (x) + (y) * (y));

            // If both points fall on the same pixel there is no direction to normalise, and the
            // division would produce NaN.
            if (sizeLine == 0)
            {
                return;
            }

            //normalize normal
            double normalizedX = normX / sizeLine;
            double normalizedY = normY / sizeLine;

            //points of rectangle that include circles at both ends of line
            double p1X = normalizedX * brushSize;
            double p1Y = normalizedY * brushSize;

            // p3 to p6 are the segment ends pushed brushSize pixels either way along the unit
            // normal, forming the corners of the stroke rectangle.
            double p3X = x2 + p1X;
            double p3Y = y2 + p1Y;

            double p4X = x2 - p1X;
            double p4Y = y2 - p1Y;

            double p5X = x1 + p1X;
            double p5Y = y1 + p1Y;

            double p6X = x1 - p1X;
            double p6Y = y1 - p1Y;

            double lowX = Math.Min(p3X, Math.Min(p4X, Math.Min(p5X, p6X)));
            double lowY = Math.Min(p3Y, Math.Min(p4Y, Math.Min(p5Y, p6Y)));

            double highX = Math.Max(p3X, Math.Max(p4X, Math.Max(p5X, p6X)));
            double highY = Math.Max(p3Y, Math.Max(p4Y, Math.Max(p5Y, p6Y)));

            //rectangle's coord cast to int
            int lX = (int)lowX;
            int lY = (int)lowY;
            int hX = (int)highX;
            int hY = (int)highY;

            //address rounding of cast
            if (hX - (float)highX > 0)
            {
                ++hX;
            }

            if (hY - (float)highY > 0)
            {
                ++hY;
            }

            //do not draw outside layout buffer
            if (lX < 0)
            {
                lX = 0;
            }

            if (lY < 0)
            {
                lY = 0;
            }

            // maskWidth - 1 is computed as a uint, so a zero mask size wraps to uint.MaxValue and
            // this clamp never applies.
            if (hX > maskWidth - 1)
            {
                hX = (int)maskWidth - 1;
            }

            if (hY > maskHeight - 1)
            {
                hY = (int)maskHeight - 1;
            }

            //find out if the pixel is within the rectangle
            //if the dot product of the clock- and counterclockwise normals
            //is smaller than line size - 1, then the pixel is within the rectangle
            double lineSize = sizeLine + 1;
            double strokeSize = 2 * brushSize;

            // The origin is corner p4. cwX is the distance along the segment and ccwX the distance
            // across it, and a pixel is painted when 0<=cwX<=sizeLine and 0<=ccwX<=2*brushSize-1.
            double oX = p4X;
            double oY = p4Y;
            double dX = x / sizeLine;
            double dY = y / sizeLine;
            for (int j = lY; j <= hY; j++)
            {
                for (int i = lX; i <= hX; i++)
                {
                    var pixelNum = j * (int)maskWidth + i;
                    var vX = i - oX;
                    var vY = j - oY;
                    var cwX = dX * vX + dY * vY;
                    var ccwX = -dY * vX + dX * vY;
                    if (cwX >= 0 && cwX <= lineSize - 1 && ccwX >= 0 && ccwX <= strokeSize - 1)
                    {
                        pixels[pixelNum] = maskColor;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a filled circle into passed array.
        /// </summary>
        /// <param name="pixels">Pixel array to draw into.</param>
        /// <param name="maskWidth">Width of the mask.</param>
        /// <param name="point">Location of the circle center.</param>
        /// <param name="radius">Circle's radius.</param>
        /// <param name="maxWidth">Maximum X coordinate possible.</param>
        /// <param name="maxHeight">Maximum Y coordinate possible.</param>
        /// <param name="maskColor">Color of the mask to use.</param>
        private static void DrawAroundPoint(int[] pixels, uint maskWidth, Point point, int radius, int maxWidth, int maxHeight, int maskColor)
        {
            // The loops use exclusive upper bounds, so the circle is clipped one pixel short on
            // its right and bottom edges. maxWidth and maxHeight act as exclusive limits.
            int k = (int)point.X;
            int l = (int)point.Y;
            int minX = Math.Max(0, k - radius);
            int minY = Math.Max(0, l - radius);
            int maxX = Math.Min(maxWidth, k + radius);
            int maxY = Math.Min(maxHeight, l + radius);

            for (int x = minX; x < maxX; x++)
            {
                for (int y = minY; y < maxY; y++)
                {
                    double dx = x - k;
                    double dy = y - l;
                    if ((Math.Pow(dx, 2) + Math.Pow(dy, 2)) <= Math.Pow(radius, 2))
                    {
                        int index = x + y * (int)maskWidth;
                        // The index check prevents writing outside the array when maskWidth does
                        // not match the array's row length.
                        if (index <= (pixels.Length - 1) && index >= 0)
                        {
                            pixels[index] = maskColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculate point on the mask from the point on the UI.
        /// </summary>
        /// <param name="maskHeight">Height of the mask involved.</param>
        /// <param name="maskWidth">Width of the mask involved.</param>
        /// <param name="point">Point on the UI.</param>
        /// <param name="controlWidth">Width of the UI element.</param>
        /// <param name="controlHeight">Height of the UI element.</param>
        /// <returns>Calculated point on the mask.</returns>
        public static Point CalculatePoint(uint maskWidth, uint maskHeight, Point point, double controlWidth, double controlHeight)
        {
            // The result is truncated to whole mask pixels. For example, a touch at 240 on a
            // 480-wide control over a 1000-wide mask gives 500. A zero control size gives an
            // infinite or NaN value.
            var pointOnMask = new Point
            {
                X = (int)((point.X / controlWidth) * maskWidth),
                Y = (int)((point.Y / controlHeight) * maskHeight)
            };
            return pointOnMask;
        }

        public static bool IsPointInsideImage(Windows.Foundation.Point point, int height, int width)
        {
            // Both bounds are strict, so touches exactly on the 0 edge or on the width/height edge
            // count as outside.
            var isTouchWithinVerticalImageFile = point.X > 0 && point.X < width;
            var isTouchWithinHorizontalImageFile = point.Y > 0 && point.Y < height;

            return isTouchWithinVerticalImageFile && isTouchWithinHorizontalImageFile;
        }

        /// <summary>
        /// Uses the passed byte array data to create a GRAY8 bitmap.
        /// </summary>
        /// <param name="size">Size of the created bitmap.</param>
        /// <param name="pixelData">Byte array containing the image data.</param>
        /// <returns>Resulting bitmap.</returns>
        public static Bitmap PixelDataToGray8Bitmap(Windows.Foundation.Size size, Byte[] pixelData)
        {
            // The stride is the width in bytes, one byte per Gray8 pixel, so pixelData must hold
            // at least width*height bytes.
            Bitmap result = new Bitmap(size, ColorMode.Gray8, (uint)size.Width, pixelData.AsBuffer());
            return result;
        }

        /// <summary>
        /// Note the reversed mapping: a zero byte gets maskColor and any non-zero byte becomes
        /// transparent white.
        /// </summary>
        private static void SetMaskPixel(int maskColor, byte bit, WriteableBitmap mask, uint pixelIndex)
        {
            if (bit == 0)
            {
                mask.Pixels[pixelIndex] = maskColor;
            }
            else
            {
                mask.Pixels[pixelIndex] = 0x00FFFFFF;
            }
        }

        private static bool IsPixelTransparent(int pixel)
        {
            //Colorpop editing mask is ARGB, so just check for transparency to know if color is
            //inside or outside segmentation mask
            byte alphaChannel = (byte)(pixel >> 24);
            return alphaChannel == 0;
        }

        #endregion

        #region Generate grayscale mask Task

        /// <summary>
        /// Generate a task to construct grayscale mask as Lumia.Imaging.Bitmap.
        /// </summary>
        /// <param name="sourceBitmap">Bitmap to be used as a source.</param>
        public static Task<Bitmap> GenerateEditingMaskBitmapAsync([NotNull] Bitmap sourceBitmap)
        {
            return Task.Run(() =>
            {
                // The source is cloned so the black-and-white conversion does not modify the
                // caller's bitmap.
                Bitmap grayBitmap = sourceBitmap.SafeClone();

                BitmapUtils.MakeBitmapBW(grayBitmap);

                return grayBitmap;
            });
        }
        #endregion

        #region Generate colorpop mask task
        public static async Task<Bitmap> GenerateEditingMaskBitmapAsync([NotNull] Bitmap colorBitmap,
            [CanBeNull] Bitmap blendBitmap, CancellationToken token)
        {
            Bitmap segmentationBitmap = new Bitmap(colorBitmap.Dimensions, ColorMode.Pbgra32);
            // The image source is not disposed here, only the renderer.
            using (BitmapRenderer renderer = new BitmapRenderer(new BitmapImageSource(colorBitmap), segmentationBitmap))
            {
                // The token is not given to RenderAsync. It is checked only after rendering, so a
                // cancelled call still waits for the full render.
                await renderer.RenderAsync();
                token.ThrowIfCancellationRequested();

                BitmapUtils.MakeBitmapBW(segmentationBitmap);

                if (blendBitmap != null)
                {
                    BitmapUtils.SetPixelsTransparent(segmentationBitmap, blendBitmap);
                }

                return segmentationBitmap;
            }
        }
        #endregion

        #region Generate grayscale editing mask
        /// <summary>
        /// Generate bitmap with grayscale mask size.
        /// </summary>
        /// <param name="size">Size for the bitmap.</param>
        public static Task<Bitmap> GenerateGrayMaskBitmapAsync(Windows.Foundation.Size size)
        {
            return Task.Run(() =>
            {
                Bitmap bitmap = new Bitmap(size, ColorMode.Gray8);

                BitmapUtils.FillGrayMask(bitmap);

                return bitmap;
            });
        }
        #endregion

        #region Change color mode
        /// <summary>
        /// Create Bitmap from another Bitmap with different colormode.
        /// </summary>
        public static async Task<Bitmap> ChangeBitmapColorMode(Bitmap bitmap, ColorMode mode)
        {
            // Rendering through BitmapRenderer converts pixels into the target colour mode at the
            // same dimensions.
            var resultBitmap = new Bitmap(bitmap.Dimensions, mode);
            using (var bitmapSource = new BitmapImageSource(bitmap))
            using (var renderer = new BitmapRenderer(bitmapSource, resultBitmap))
            {
                return (await renderer.RenderAsync().AsTask().ConfigureAwait(false));
            }
        }
        #endregion

        #region Red eye removal

        /// <summary>
        /// Red pixels inside each selected area are replaced with gray. An empty list gives a
        /// filter with no eye areas.
        /// </summary>
        public static IFilter CreateRedEyeRemovalFilter(IReadOnlyList<Windows.Foundation.Rect> selectedAreas)
        {
            return new RedEyeRemovalFilter
            {
                Mode = RedEyeRemovalMode.ReplaceRedWithGray,
                EyeAreas = selectedAreas
            };
        }
        #endregion
    }
}
