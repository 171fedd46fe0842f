using Windows.UI;

namespace Lumia.CreativeStudio.FiltersPipeline.Tools
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The colour of the red, green, blue and alpha values, given in that order.
        /// </summary>
        public static Color ColorFromRGBA(byte r, byte g, byte b, byte a)
        {
            return Color.FromArgb(a, r, g, b);
        }
    }
}
