using System;
using Lumia.Imaging.Custom;

namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    internal static class PixelRegionExtensions
    {
        /// <summary>
        /// Writes each pixel of the source region, 0xAARRGGBB, through the function into the same
        /// place of the target region.
        /// </summary>
        public static void MapPixels(this PixelRegion targetPixelRegion, PixelRegion sourcePixelRegion, Func<uint, uint> map)
        {
            uint[] source = sourcePixelRegion.ImagePixels;
            uint[] target = targetPixelRegion.ImagePixels;
            targetPixelRegion.ForEachRow(sourcePixelRegion, (sourceStartIndex, targetStartIndex, width, startPosition) =>
            {
                for (int i = 0; i < width; i++)
                {
                    target[targetStartIndex + i] = map(source[sourceStartIndex + i]);
                }
            });
        }
    }
}
