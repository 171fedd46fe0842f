// Part of the UI stand-in: the affine matrices that place elements for hit testing.
using System;

#if SILVERLIGHT
namespace System.Windows.Host
#else
namespace Windows.UI.Xaml.Host
#endif
{
    /// <summary>
    /// x' = M11 x + M21 y + OffsetX, y' = M12 x + M22 y + OffsetY.
    /// </summary>
    internal struct Matrix2D
    {
        public double M11, M12, M21, M22, OffsetX, OffsetY;

        public static Matrix2D Identity
        {
            get { return new Matrix2D { M11 = 1, M22 = 1 }; }
        }

        public static Matrix2D Translation(double x, double y)
        {
            return new Matrix2D { M11 = 1, M22 = 1, OffsetX = x, OffsetY = y };
        }

        public static Matrix2D Scale(double x, double y)
        {
            return new Matrix2D { M11 = x, M22 = y };
        }

        public static Matrix2D Rotation(double degrees)
        {
            double r = degrees * Math.PI / 180;
            return new Matrix2D { M11 = Math.Cos(r), M12 = Math.Sin(r), M21 = -Math.Sin(r), M22 = Math.Cos(r) };
        }

        /// <summary>
        /// The transform m applied about the point (x, y).
        /// </summary>
        public static Matrix2D About(Matrix2D m, double x, double y)
        {
            return Translation(-x, -y).Then(m).Then(Translation(x, y));
        }

        /// <summary>
        /// This transform, then the next.
        /// </summary>
        public Matrix2D Then(Matrix2D next)
        {
            return new Matrix2D
            {
                M11 = M11 * next.M11 + M12 * next.M21,
                M12 = M11 * next.M12 + M12 * next.M22,
                M21 = M21 * next.M11 + M22 * next.M21,
                M22 = M21 * next.M12 + M22 * next.M22,
                OffsetX = OffsetX * next.M11 + OffsetY * next.M21 + next.OffsetX,
                OffsetY = OffsetX * next.M12 + OffsetY * next.M22 + next.OffsetY,
            };
        }

        public Point Apply(Point p)
        {
            return new Point(M11 * p.X + M21 * p.Y + OffsetX, M12 * p.X + M22 * p.Y + OffsetY);
        }

        public Matrix2D Inverse()
        {
            double det = M11 * M22 - M12 * M21;
            if (det == 0)
            {
                return Identity;
            }
            return new Matrix2D
            {
                M11 = M22 / det,
                M12 = -M12 / det,
                M21 = -M21 / det,
                M22 = M11 / det,
                OffsetX = (M21 * OffsetY - M22 * OffsetX) / det,
                OffsetY = (M12 * OffsetX - M11 * OffsetY) / det,
            };
        }
    }
}
