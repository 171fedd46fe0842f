using System;
using Windows.Foundation;

namespace Lumia.CreativeStudio.Model
{
    public static class RoiHelper
    {
        /// <summary>
        /// Expects three ';'-separated parts: a 5-character prefix then "w:h", a 7-character prefix
        /// then "x:y", a 6-character prefix then the angle.
        /// </summary>
        public static SinglePhotoViewerUserControl.RegionOfInterest ParseRoi(string text)
        {
            try
            {
                var components = text.Split(';');
                var dimensionsSegments = components[0].Substring(5).Split(':');
                // Parsing uses the current culture, unlike LoadRegionOfInterest, so the decimal
                // separator follows the phone's settings.
                var roiDimensions = new Size(double.Parse(dimensionsSegments[0]), double.Parse(dimensionsSegments[1]));

                var centerSegments = components[1].Substring(7).Split(':');
                var roiCenter = new Point(double.Parse(centerSegments[0]), double.Parse(centerSegments[1]));

                var angle = float.Parse(components[2].Substring(6));


                return new SinglePhotoViewerUserControl.RegionOfInterest(roiCenter, roiDimensions, angle);
            }
            catch
            {
                // Null on any malformed or null input, so callers must check the result.
                return null;
            }
        }
    }
}
