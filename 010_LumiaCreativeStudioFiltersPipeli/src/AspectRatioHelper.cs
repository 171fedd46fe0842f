using System;
using Windows.Foundation;
using L10nRes = Lumia.CreativeStudio.L10n.Resx.AppResources;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Helpers for calculation of <see cref="AspectRatio"/> based on image size (width to height ratio), plus
    /// calculation of target ratio images flexible to be used elsewhere as a source.
    ///
    /// Images above roughly 5Mp are adjusted to match one of the following dimensions:
    /// 3072x1728 (16:9)
    /// 2592x1936 (4:3)
    /// 2736x1824 (3:2)
    /// 2240x2240 (1:1)
    /// 
    /// Images with a custom aspect ratio are scaled down to about 5.100.000 pixels.
    /// </summary>
    public static class AspectRatioHelper
    {
        /// <summary>
        /// Largest allowed gap between a ratio and its nearest standard ratio before it counts as
        /// custom. For example, 1.8 is 0.022 from 16:9 and stays 16:9, while 1.6 is 0.1 from 3:2
        /// and becomes custom. The literal is a float that is widened to double.
        /// </summary>
        private const double _aspectRatioThreshold = 0.05f;

        /// <summary>
        /// Always at least 1 whatever the orientation, so 1920x1080 and 1080x1920 both give about
        /// 1.778. A zero side gives Infinity, or NaN when both sides are zero.
        /// </summary>
        public static double GetAspectRatioNum(double width, double height)
        {
            return (width < height) ? height/width : width/height;
        }

        public static double GetAspectRatioNum(Size size)
        {
            return GetAspectRatioNum(size.Width, size.Height);
        }

        /// <summary>
        /// Returns aspect ratio number (e.g. x.777 for 16:9, and x.5 for 3:2) taking into account image orientation.
        /// </summary>
        /// <param name="aspectRatio"><see cref="AspectRatio"/></param>
        /// <param name="imageOrientation"><see cref="ImageOrientation"/></param>
        /// <param name="masterImageSize">Master image's size, used only for custom aspect ratio.</param>
        /// <returns>Aspect ratio number (4:3 gives ~1.333)</returns>
        public static double GetAspectRatioDependingOnOrientation(AspectRatio aspectRatio, ImageOrientation imageOrientation, Size masterImageSize)
        {
            // Any enum value not listed below returns 0.
            var aspectRatioNum = 0d;
            switch (aspectRatio)
            {
                case AspectRatio.AspectRatio16x9:
                    // Landscape gives width over height and portrait gives the reciprocal. The
                    // values are float literals, so they only approximate 16/9 and 9/16.
                    aspectRatioNum = (imageOrientation == ImageOrientation.Landscape) ? 1.7777778f : 0.5625f;
                    break;

                case AspectRatio.AspectRatio4x3:
                    aspectRatioNum = (imageOrientation == ImageOrientation.Landscape) ? 1.33333337f : 0.75f;
                    break;

                case AspectRatio.AspectRatio3x2:
                    aspectRatioNum = (imageOrientation == ImageOrientation.Landscape) ? 1.5f : 0.666666687f;
                    break;

                case AspectRatio.AspectRatio1x1:
                    // A square ratio is the same in both orientations.
                    aspectRatioNum = 1;
                    break;

                case AspectRatio.AspectRatioCustom:
                    // GetAspectRatioNum is always at least 1, so portrait takes the reciprocal to
                    // get a width-to-height value below 1.
                    aspectRatioNum = (imageOrientation == ImageOrientation.Landscape) ? GetAspectRatioNum(masterImageSize) : 1d / GetAspectRatioNum(masterImageSize);
                    break;
            }
            return aspectRatioNum;
        }

        public static AspectRatio GetAspectRatio(double width, double height)
        {
            var ratio = GetAspectRatioNum(width, height);
            return GetAspectRatio(ratio);
        }

        public static AspectRatio GetAspectRatio(Size size)
        {
            var ratio = GetAspectRatioNum(size);
            return GetAspectRatio(ratio);
        }

        /// <summary>
        /// Expects a value of at least 1, as GetAspectRatioNum gives. Candidates are tried in the
        /// order 1:1, 16:9, 4:3, 3:2 using strict less-than, so on a tie the earlier candidate
        /// wins. For example, 1.42 is 0.087 from 4:3 and 0.08 from 3:2, so the nearest gap is 0.08,
        /// which is over the threshold and gives Custom.
        /// </summary>
        public static AspectRatio GetAspectRatio(double aspectRatio)
        {
            var result = AspectRatio.AspectRatio1x1;
            var minDiffFound = Math.Abs((aspectRatio - 1));

            if (Math.Abs(aspectRatio - (16.0 / 9.0)) < minDiffFound)
            {
                result = AspectRatio.AspectRatio16x9;
                minDiffFound = Math.Abs(aspectRatio - (16.0 / 9.0));
            }
            if (Math.Abs(aspectRatio - (4.0 / 3.0)) < minDiffFound)
            {
                result = AspectRatio.AspectRatio4x3;
                minDiffFound = Math.Abs(aspectRatio - (4.0 / 3.0));
            }
            if (Math.Abs(aspectRatio - (3.0 / 2.0)) < minDiffFound)
            {
                result = AspectRatio.AspectRatio3x2;
                minDiffFound = Math.Abs(aspectRatio - (3.0 / 2.0));
            }
            // The threshold is applied only after the nearest candidate is found, so a near-square
            // image can also become Custom.
            if (minDiffFound > _aspectRatioThreshold)
            {
                result = AspectRatio.AspectRatioCustom;
            }
            return result;
        }

        public static AspectRatio GetAspectRatio(Size imageSize, Size roi)
        {
            var sizeinRoi = TransformImageSizeByRoi(imageSize, roi);
            return GetAspectRatio(sizeinRoi.Width, sizeinRoi.Height);
        }

        /// <summary>
        /// Each roi side scales the matching image side. For example, a roi of 0.5x1 on 4000x3000
        /// gives 2000x3000.
        /// </summary>
        public static Size TransformImageSizeByRoi(Size imageSize, Size roi)
        {
            return new Size(roi.Width * imageSize.Width, roi.Height * imageSize.Height);
        }

        /// <summary>
        /// Returns size of 5Mp image depending on passed in <see cref="AspectRatio"/> and source image size.
        /// If source image is not above 5Mp then source image size will be returned.
        /// If source image is in Portrait, these values will be flipped before output is calculated.
        /// E.g. if 16:9 image is Portrait, width and height will be flipped and 1728x3072 returned.
        /// </summary>
        /// <param name="aspectRatio"><see cref="AspectRatio"/></param>
        /// <param name="possibleTargetImageSize">Source size, possibly full resolution (e.g. 3264x2448)</param>
        /// <returns>Possibly resized image size to match near 5Mp (e.g. 3072x1728 for 16:9)</returns>
        public static Size Get5MpxSize(AspectRatio aspectRatio, Size possibleTargetImageSize)
        {
            // Each threshold below equals the area of its target size, for example 3072*1728 =
            // 5308416. Smaller sources come back unchanged, and larger ones get the fixed target
            // whatever their exact sides are.
            var imgSize = possibleTargetImageSize.Width * possibleTargetImageSize.Height;

            Size returnValue = possibleTargetImageSize;

            switch (aspectRatio)
            {
                case AspectRatio.AspectRatio16x9:
                    if (imgSize >= 5308416)
                        returnValue = FlipIfSourceImageInPortrait(possibleTargetImageSize, new Size(3072, 1728));
                    break;

                case AspectRatio.AspectRatio4x3:
                    if (imgSize >= 5018112)
                        returnValue = FlipIfSourceImageInPortrait(possibleTargetImageSize, new Size(2592, 1936));
                    break;

                case AspectRatio.AspectRatio3x2:
                    if (imgSize >= 4990464)
                        returnValue = FlipIfSourceImageInPortrait(possibleTargetImageSize, new Size(2736, 1824));
                    break;

                case AspectRatio.AspectRatio1x1:
                    if (imgSize >= 5017600)
                        returnValue = FlipIfSourceImageInPortrait(possibleTargetImageSize, new Size(2240, 2240));
                    break;

                case AspectRatio.AspectRatioCustom:
                    // Strict comparison here, unlike the >= used for the fixed ratios. Scaling
                    // both sides by the square root keeps the ratio and brings the area to
                    // 5100000. For example, 4000x2000 has an area of 8000000, the factor is about
                    // 0.798, and the result is about 3193.7x1596.9, which is not rounded to whole
                    // pixels.
                    if (imgSize > 5100000)
                    {
                        var adjust = Math.Sqrt((5100000d / imgSize));
                        returnValue = new Size(possibleTargetImageSize.Width * adjust, possibleTargetImageSize.Height * adjust);
                    }
                    break;
                default:
                    // Any other enum value throws here, whereas GetAspectRatioToolTip returns an
                    // empty string instead.
                    throw new Exception("Don't know how to handle aspect ratio: " + aspectRatio);
            }

            return returnValue;
        }

        /// <summary>
        /// Only a strictly taller source flips the target, so a square source keeps it as given.
        /// </summary>
        private static Size FlipIfSourceImageInPortrait(Size sourceImageSize, Size targetImageSize)
        {
            if (sourceImageSize.Height > sourceImageSize.Width)
                return new Size(targetImageSize.Height, targetImageSize.Width);
            return targetImageSize;
        }

        /// <summary>
        /// Custom maps to the "Original" text. Unknown values give an empty string.
        /// </summary>
        public static string GetAspectRatioToolTip(AspectRatio aspectRatio)
        {
            switch (aspectRatio)
            {
                case AspectRatio.AspectRatio16x9:
                    return L10nRes.NLNokiaCreativeStudioAspectRatio16to9Text;
                case AspectRatio.AspectRatio4x3:
                    return L10nRes.NLNokiaCreativeStudioAspectRatio4to3Text;
                case AspectRatio.AspectRatio3x2:
                    return L10nRes.NLNokiaCreativeStudioAspectRatio3to2Text;
                case AspectRatio.AspectRatio1x1:
                    return L10nRes.NLNokiaCreativeStudioAspectRatio1to1Text;
                case AspectRatio.AspectRatioCustom:
                    return L10nRes.NLNokiaCreativeStudioAspectRatioOriginalText;
                default:
                    return string.Empty;
            }
        }
    }
}
