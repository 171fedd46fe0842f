using System;
using Lumia.Metadata;
using SinglePhotoViewerUserControl;

namespace Lumia.CreativeStudio.Model
{
    public static class StoredRoiExtension
    {
        /// <summary>
        /// Inverse of ToStoredRoi: X and Y become the center point, and Width and Height become the
        /// size.
        /// </summary>
        public static RegionOfInterest ToRegionOfInterest(this StoredROI storedRoi)
        {
            if (ReferenceEquals(storedRoi, null)) throw new ArgumentNullException("storedRoi");

            return new RegionOfInterest(new Windows.Foundation.Point(storedRoi.X, storedRoi.Y),
                                        new Windows.Foundation.Size(storedRoi.Width, storedRoi.Height),
                                        storedRoi.Angle);
        }
    }
}
