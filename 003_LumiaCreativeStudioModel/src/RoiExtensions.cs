using System;
using System.Collections.Generic;
using System.Globalization;
using Lumia.Metadata;
using SinglePhotoViewerUserControl;

namespace Lumia.CreativeStudio.Model
{
    public static class RoiExtensions
    {
        /// <summary>
        /// Produces a new RegionOfInterest with the same center, size and angle.
        /// </summary>
        public static RegionOfInterest Clone(this RegionOfInterest obj)
        {
            if (ReferenceEquals(obj, null)) throw new ArgumentNullException("obj");

            return new RegionOfInterest(obj.Center, obj.Size, obj.Angle);
        }

        /// <summary>
        /// Values are written with invariant culture, so decimals always use a dot whatever the
        /// phone's locale. A null roi throws NullReferenceException here, not
        /// ArgumentNullException.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(this RegionOfInterest roi)
        {
            var roiProperties = new Dictionary<string, string>();
            roiProperties.Add("roiAngle", Convert.ToString(roi.Angle, CultureInfo.InvariantCulture));
            roiProperties.Add("roiCenterX", Convert.ToString(roi.Center.X, CultureInfo.InvariantCulture));
            roiProperties.Add("roiCenterY", Convert.ToString(roi.Center.Y, CultureInfo.InvariantCulture));
            roiProperties.Add("roiWidth", Convert.ToString(roi.Size.Width, CultureInfo.InvariantCulture));
            roiProperties.Add("roiHeight", Convert.ToString(roi.Size.Height, CultureInfo.InvariantCulture));
            return roiProperties;
        }

        public static StoredROI ToStoredRoi(this RegionOfInterest roi)
        {
            if (ReferenceEquals(roi, null)) throw new ArgumentNullException("roi");

            // Argument order is width, height, x, y, angle. The trailing null is cast to string to
            // pick that constructor overload.
            return new StoredROI(roi.Size.Width, roi.Size.Height, 
                                 roi.Center.X, roi.Center.Y, roi.Angle, (string)null);
        }
    }
}
