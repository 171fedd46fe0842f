// Stand-in for the single-photo viewer library's region of interest (SinglePhotoViewerUserControl.RegionOfInterest): a picture's crop, as a centre and size in fractions of the picture and an angle in radians.
using System;
using Windows.Foundation;

namespace SinglePhotoViewerUserControl
{
    public class RegionOfInterest
    {
        /// <summary>
        /// How far two regions' values may differ and still count as the same crop.
        /// </summary>
        private const double Tolerance = 0.001;

        public RegionOfInterest(Point center, Size size, float angle)
        {
            Center = center;
            Size = size;
            Angle = angle;
        }

        public Point Center { get; }

        public Size Size { get; }

        public float Angle { get; }

        public bool AlmostEquals(RegionOfInterest other)
        {
            return other != null
                && Math.Abs(Center.X - other.Center.X) < Tolerance && Math.Abs(Center.Y - other.Center.Y) < Tolerance
                && Math.Abs(Size.Width - other.Size.Width) < Tolerance && Math.Abs(Size.Height - other.Size.Height) < Tolerance
                && Math.Abs(Angle - other.Angle) < Tolerance;
        }

        public override bool Equals(object obj)
        {
            var other = obj as RegionOfInterest;
            return other != null && Center.Equals(other.Center) && Size.Equals(other.Size) && Angle == other.Angle;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Center, Size, Angle);
        }
    }
}
