// Stand-in for the geometry structs, shared by the Windows Runtime (Windows.Foundation) and the Silverlight (System.Windows) stand-ins.
using System;
using System.Globalization;

#if SILVERLIGHT
namespace System.Windows
#else
namespace Windows.Foundation
#endif
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
        }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("A size can't be negative.");
            }
            Width = width;
            Height = height;
        }

        public static Size Empty
        {
            get { return new Size { Width = double.NegativeInfinity, Height = double.NegativeInfinity }; }
        }

        public bool IsEmpty
        {
            get { return Width < 0; }
        }

        public double Width { get; set; }

        public double Height { get; set; }

        public static bool operator ==(Size a, Size b)
        {
            return a.Width == b.Width && a.Height == b.Height;
        }

        public static bool operator !=(Size a, Size b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return o is Size && (Size)o == this;
        }

        public override int GetHashCode()
        {
            return Width.GetHashCode() ^ Height.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height);
        }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Point point, Size size) : this(point.X, point.Y, size.Width, size.Height)
        {
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Left { get { return X; } }

        public double Top { get { return Y; } }

        public double Right { get { return X + Width; } }

        public double Bottom { get { return Y + Height; } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height);
        }
    }
}
