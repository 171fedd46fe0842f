/*
 * Unpacks HsvColor.ColorArgb into an opaque Color: bits 16–23 give red, 8–15 green and 0–7 blue,
 * the top byte is dropped, and alpha is set to 255.
 */
using Lumia.CreativeStudio.ImagingSDK.Extensions.Native;
using System.Windows.Media;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    internal static class HsvExtensions
    {
        public static Color ToColor(this HsvColor hsv)
        {
            return new Color
                {
                    R = (byte)(hsv.ColorArgb >> 16 & 0xFF),
                    G = (byte)(hsv.ColorArgb >> 8 & 0xFF),
                    B = (byte)(hsv.ColorArgb & 0xFF),
                    A = 255
                };
        }
    }
}
