using Windows.UI.Xaml.Media.Imaging;
namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// A struct that describes an UILabel's looks
    /// </summary>
    public struct UILabelData
    {
        /// <summary>
        /// Icon bitmap
        /// </summary>
        public BitmapImage icon;

        /// <summary>
        /// A string to show on the UILabel
        /// </summary>
        public string text;

        /// <summary>
        /// Does the text and icon need to be dimmed
        /// </summary>
        public bool dimmed;

        /// <summary>
        /// A struct constructor must assign every field before returning; default(UILabelData)
        /// instead leaves icon and text null and dimmed false.
        /// </summary>
        public UILabelData(BitmapImage _icon, string _text, bool _dimmed)
        {
            // Copies of this struct share the same BitmapImage object.
            icon = _icon;
            text = _text;
            dimmed = _dimmed;
        }
    }
}
