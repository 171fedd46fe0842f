using System;
using System.Collections.Generic;
using System.Globalization;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.FiltersPipeline.Annotations;
using Lumia.Metadata;
using Lumia.Metadata.Interface;
using Windows.Foundation;

namespace Lumia.CreativeStudio.Model
{
    /// <summary>
    /// Rebuilds an ImageAdjustParams from saved edits, either from image metadata or from a string
    /// dictionary kept in app settings.
    /// </summary>
    public static class ImageParamsSerializer
    {
        /// <summary>
        /// Each section loads independently, so a bad or absent section leaves its defaults without
        /// stopping the others; only a null metadata throws.
        /// </summary>
        public static ImageAdjustParams Load(IImageMetadata metadata)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            var adjustParams = new ImageAdjustParams
            {
                AutoFix = metadata.AutoFix
            };


            // The editor writes its masks deflate-packed into their segments.
            LoadColorPop(metadata.ColorPop, CompressionHelper.SafeUncompress(metadata.ColorpopMask), adjustParams);
            LoadEffect(metadata.Effect, adjustParams);
            LoadDepthOfField(metadata.DepthOfFieldValues, CompressionHelper.SafeUncompress(metadata.DofMask), adjustParams);
            LoadAdjustments(metadata.Filters, adjustParams);
            LoadBlur(metadata.BlurValues, adjustParams);
            LoadRedEyes(metadata.RedEyes, adjustParams);

            return adjustParams;
        }

        /// <summary>
        /// Unlike Load, the Autofix, Effect and redEyes keys are read outside any try, so a missing
        /// key or unparsable value throws here instead of being skipped.
        /// </summary>
        public static ImageAdjustParams LoadFromAppSettings([NotNull] Dictionary<string, string> values, byte[] colorPopMask, byte[] dofMask)
        {
            var adjustParams = new ImageAdjustParams
            {
                AutoFix = Boolean.Parse(values["Autofix"]),
                Effect = (EffectType)Enum.Parse(typeof(EffectType), values["Effect"]),
                RedEyesEffect = new RedEyeEffectInfo(values["redEyes"])
            };

            // Masks are stored compressed; a null result from SafeUncompress makes the mask loader
            // return without touching that effect.
            LoadColorPop(values, CompressionHelper.SafeUncompress(colorPopMask), adjustParams);
            LoadDepthOfField(values, CompressionHelper.SafeUncompress(dofMask), adjustParams);
            LoadAdjustments(values, adjustParams);
            LoadBlur(values, adjustParams);

            return adjustParams;
        }

        /// <summary>
        /// A null or empty effect keeps the default; an unknown name still throws from Enum.Parse.
        /// </summary>
        static void LoadEffect(string effect, ImageAdjustParams adjustParams)
        {
            if (!String.IsNullOrEmpty(effect))
            {
                adjustParams.Effect = (EffectType)Enum.Parse(typeof(EffectType), effect);
            }
        }

        /// <summary>
        /// Any missing or unparsable key yields the full-image region: centre (0.5, 0.5), size 1x1,
        /// no rotation.
        /// </summary>
        public static SinglePhotoViewerUserControl.RegionOfInterest LoadRegionOfInterest(IReadOnlyDictionary<string, string> dic)
        {
            try
            {
                // Invariant culture keeps the decimal point stable regardless of the phone's
                // regional format.
                var roiAngle = float.Parse(dic["roiAngle"], CultureInfo.InvariantCulture);
                var roiCenterX = double.Parse(dic["roiCenterX"], CultureInfo.InvariantCulture);
                var roiCenterY = double.Parse(dic["roiCenterY"], CultureInfo.InvariantCulture);
                var roiWidth = double.Parse(dic["roiWidth"], CultureInfo.InvariantCulture);
                var roiHeight = double.Parse(dic["roiHeight"], CultureInfo.InvariantCulture);
                return new SinglePhotoViewerUserControl.RegionOfInterest(new Point(roiCenterX, roiCenterY),
                    new Size(roiWidth, roiHeight), roiAngle);
            }
            catch (Exception)
            {
                return new SinglePhotoViewerUserControl.RegionOfInterest(new Point(0.5, 0.5), new Size(1, 1), 0);
            }
        }

        static void LoadAdjustments(IReadOnlyDictionary<string, string> dic, ImageAdjustParams adjustParams)
        {
            if (dic == null)
            {
                return;
            }

            // All five values share one try, so a failure part-way keeps the values already
            // assigned and leaves the rest at their defaults.
            try
            {
                adjustParams.Brightness = float.Parse(dic["Brightness"], CultureInfo.InvariantCulture);
                adjustParams.Shadows = float.Parse(dic["Shadows"], CultureInfo.InvariantCulture);
                adjustParams.Clarity = float.Parse(dic["Clarity"], CultureInfo.InvariantCulture);
                adjustParams.ColorTone = float.Parse(dic["Colortone"], CultureInfo.InvariantCulture);
                adjustParams.VibranceAndDesaturation = float.Parse(dic["VibranceAndDesaturation"], CultureInfo.InvariantCulture);
            }
            catch
            {
            }
        }

        static void LoadColorPop(Dictionary<string, string> dic, byte[] maskData, ImageAdjustParams adjustParams)
        {
            if ((dic == null) || (maskData == null))
            {
                return;
            }

            try
            {
                // Height is read before width here, while depth of field reads width first; both
                // go into Size as (width, height).
                var height = Convert.ToUInt32(dic["cmh"], CultureInfo.InvariantCulture);
                var width = Convert.ToUInt32(dic["cmw"], CultureInfo.InvariantCulture);

                adjustParams.ColorPopEffect.SetMask(
                    ImageProcessing.PixelDataToGray8Bitmap(new Size(width, height), maskData));
                // Button states are set only after the mask succeeds, so a bad mask leaves them
                // unchanged too.
                adjustParams.ColorPopEffect.ButtonStates = Convert.ToByte(dic["colorPopDcKeys"], CultureInfo.InvariantCulture);
            }
            catch
            {
            }
        }

        static void LoadDepthOfField(IReadOnlyDictionary<string, string> dic, byte[] maskData, ImageAdjustParams adjustParams)
        {
            if ((dic == null) || (maskData == null))
            {
                return;
            }

            try
            {
                var width = Convert.ToUInt32(dic["dofWidth"], CultureInfo.InvariantCulture);
                var height = Convert.ToUInt32(dic["dofHeight"], CultureInfo.InvariantCulture);
                adjustParams.DofEffect.AddMaskData(ImageProcessing.PixelDataToGray8Bitmap(new Size(width, height),
                    maskData));

                // Blur level and mode are applied after the mask is added, so a failure here can
                // leave a mask with default level and mode.
                adjustParams.DofEffect.BlurLevel = Convert.ToUInt32(dic["dofLevel"], CultureInfo.InvariantCulture);
                adjustParams.DofEffect.BlurMode = (DofBlurMode)Enum.Parse(typeof(DofBlurMode), dic["dofBlurMode"]);
            }
            catch
            {
            }
        }

        static void LoadBlur(IReadOnlyDictionary<string, string> dic, ImageAdjustParams adjustParams)
        {
            if (dic == null)
            {
                return;
            }

            try
            {
                // The blur is assigned only once every field parses, so the effect is never
                // half-filled.
                var area = new Rect(Convert.ToDouble(dic["blurX"], CultureInfo.InvariantCulture),
                    Convert.ToDouble(dic["blurY"], CultureInfo.InvariantCulture),
                    Convert.ToDouble(dic["blurWidth"], CultureInfo.InvariantCulture),
                    Convert.ToDouble(dic["blurHeight"], CultureInfo.InvariantCulture));
                
                var level = Convert.ToInt32(dic["blurLevel"], CultureInfo.InvariantCulture);
                var type = (BlurEffectType)Enum.Parse(typeof(BlurEffectType), dic["blurType"]);
                var effectInfo = new BlurEffectInfo
                {
                    BlurArea = area,
                    BlurLevel = level,
                    BlurType = type
                };
                adjustParams.BlurEffect = effectInfo;
            }
            catch
            {
            }
        }

        static void LoadRedEyes(string redEyes, ImageAdjustParams adjustParams)
        {
            if (!String.IsNullOrEmpty(redEyes))
            {
                adjustParams.RedEyesEffect.ConvertToList(redEyes);
            }
        }
    }
}
