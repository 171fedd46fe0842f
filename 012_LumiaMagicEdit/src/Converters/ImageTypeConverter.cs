using Lumia.CameraApp.L10n;
using Lumia.MagicEdit.Models;
using Lumia.MagicEdit.ViewModels;
using System;
using Windows.UI.Xaml.Data;

namespace Lumia.MagicEdit.Converters
{
    /// <summary>
    /// Converts LandingItemViewModel to be human-understandable image type.
    /// </summary>
    public sealed class ImageTypeConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converts LandingItemViewModel to be human-understandable image type.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var landingItem = (LandingItemViewModel)value;

            // Labels depend on the use case only for the Original image, because the same source
            // frame means different exposures in different modes.
            switch (landingItem.ImageType)
            {
                case ImageType.Original:
                    switch (landingItem.UseCase)
                    {
                        case MagicUseCase.Hdr:
                            // In HDR mode the original frame is labeled as the original.
                            return Localizer.GetString("NLNokiaCameraRichCaptureOriginalText");
                        case MagicUseCase.LowLightFusion:
                        // In these modes the original frame is the long exposure, while in
                        // LowLight it is the short exposure.
                        case MagicUseCase.GoodLight:
                            return Localizer.GetString("NLNokiaCameraRichCaptureLongExposureText");
                        case MagicUseCase.LowLight:
                            return Localizer.GetString("NLNokiaCameraRichCaptureShortExposureText");
                        default:
                            // Unlisted use cases fall back to the enum name, which is not
                            // localized.
                            return landingItem.ImageType.ToString();
                    }

                case ImageType.Natural:
                    return Localizer.GetString("NLNokiaCameraRichCaptureNaturalText");
                case ImageType.Artistic:
                    return Localizer.GetString("NLNokiaCameraRichCaptureArtisticText");
                case ImageType.NoFlash:
                    return Localizer.GetString("NLNokiaCameraRichCaptureNoFlashText");
                case ImageType.Flash:
                    return Localizer.GetString("NLNokiaCameraRichCaptureFlashText");
                case ImageType.FlashNoFlash:
                    // The combined flash/no-flash result uses the default label.
                    return Localizer.GetString("NLNokiaCameraRichCaptureDefaultText");
                case ImageType.LongExposure:
                    return Localizer.GetString("NLNokiaCameraRichCaptureLongExposureText");
                case ImageType.ShortExposure:
                    return Localizer.GetString("NLNokiaCameraRichCaptureShortExposureText");
                case ImageType.Custom:
                    return Localizer.GetString("NLNokiaCameraRichCaptureCustomiseText");

                default:
                    // Unlisted image types show the raw enum name.
                    return landingItem.ImageType.ToString();
            }
        }

        /// <summary>
        /// Converting back to LandingItemViewModel is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
