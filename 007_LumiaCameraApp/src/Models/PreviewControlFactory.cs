using Windows.Foundation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lumia.CameraApp.Models
{
    public class PreviewControlFactory : IPreviewControlFactory
    {
        public object CreatePreviewControl(Size previewSize, Size viewSize, bool flip)
        {
            var captureElement = new CaptureElement
            {
                UseLayoutRounding = false,
                Width = previewSize.Width,
                Height = previewSize.Height
            };

            var widthRatio = viewSize.Width / previewSize.Width;
            var heightRatio = viewSize.Height / previewSize.Height;

            // Uniform fit, using the smaller ratio so the whole preview stays visible. A 640x480
            // preview in a 480x800 view gives 0.75 and 1.667, so it scales by 0.75 to 480x360.
            var ratio = widthRatio < heightRatio ? widthRatio : heightRatio;

            var scaleTransform = new ScaleTransform();
            scaleTransform.ScaleX = ratio;
            scaleTransform.ScaleY = ratio;

            // Centres the scaled preview; in that example the vertical offset is (800 - 360) / 2 =
            // 220 and the horizontal offset is 0.
            var widthOffset = (viewSize.Width - captureElement.Width * ratio) / 2;
            var heightOffset = (viewSize.Height - captureElement.Height * ratio) / 2;

            var translateTransform = new TranslateTransform();
            translateTransform.X = widthOffset;
            translateTransform.Y = heightOffset;

            // Mirrors horizontally. A negative ScaleX flips around x = 0, so the translation
            // becomes viewSize.Width - offset to bring the image back into view.
            if (flip)
            {
                scaleTransform.ScaleX *= -1;
                translateTransform.X *= -1;
                translateTransform.X += viewSize.Width;
            }

            // Order matters: the scale is applied first and the translate second, so the offsets
            // are in view pixels, not preview pixels.
            var transformGroup = new TransformGroup();
            transformGroup.Children.Add(scaleTransform);
            transformGroup.Children.Add(translateTransform);

            captureElement.RenderTransform = transformGroup;

            return captureElement;
        }
    }
}
