using System;
using Lumia.CameraApp.L10n;
using Lumia.MagicEdit.Models;
using Windows.UI.Xaml.Data;

namespace Lumia.MagicEdit.Converters
{
    /// <summary>
    /// Converts MagicUseCase enum to be human-understandable text.
    /// </summary>
    public sealed class UseCaseConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            MagicUseCase magicUseCase = (MagicUseCase)value;

            // The three low-light variants share one label so the user sees a single mode.
            switch (magicUseCase)
            {
                case MagicUseCase.FlashNoFlash:
                    return Localizer.GetString("NLNokiaCameraRichCaptureFlashNoFlashText");
                case MagicUseCase.Hdr:
                    return Localizer.GetString("NLNokiaCameraRichCaptureHDRText");
                case MagicUseCase.LowLight:
                case MagicUseCase.GoodLight:
                case MagicUseCase.LowLightFusion:
                    return Localizer.GetString("NLNokiaCameraRichCaptureLowLightText");
                default:
                    // Unknown use cases return the boxed enum itself; the binding then shows its
                    // name.
                    return value;
            }
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
