// Stand-in for the UI framework's brushes, transforms, geometries and images, shared by the Windows Runtime and the Silverlight stand-ins.
using System;
using System.Collections.Generic;
using System.Linq;

#if SILVERLIGHT
namespace System.Windows.Media
#else
namespace Windows.UI
#endif
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }

        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }

        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }
}

#if SILVERLIGHT
namespace System.Windows.Media
#else
namespace Windows.UI.Xaml.Media
#endif
{
    public abstract class Brush : DependencyObject
    {
        public double Opacity { get; set; } = 1.0;
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override string ToString()
        {
            return Color.ToString();
        }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    public enum Stretch
    {
        Uniform,
        UniformToFill,
    }

    public abstract class GeneralTransform : DependencyObject
    {
        /// <summary>
        /// The affine matrix of the transform for an element of the given size and origin.
        /// </summary>
        internal abstract Host.Matrix2D GetMatrix(Size size, Point origin);

        public Point Transform(Point point)
        {
            return GetMatrix(new Size(), new Point()).Apply(point);
        }
    }

    /// <summary>
    /// A fixed transform, such as from one element's coordinates to another's.
    /// </summary>
    internal sealed class MatrixTransform : GeneralTransform
    {
        private readonly Host.Matrix2D m_matrix;

        public MatrixTransform(Host.Matrix2D matrix)
        {
            m_matrix = matrix;
        }

        internal override Host.Matrix2D GetMatrix(Size size, Point origin)
        {
            return m_matrix;
        }
    }

    public abstract class Transform : GeneralTransform
    {
    }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), new PropertyMetadata(0.0));

        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), new PropertyMetadata(0.0));

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }

        internal override Host.Matrix2D GetMatrix(Size size, Point origin)
        {
            return Host.Matrix2D.Translation(X, Y);
        }
    }

    public sealed class RotateTransform : Transform
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RotateTransform), new PropertyMetadata(0.0));

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        internal override Host.Matrix2D GetMatrix(Size size, Point origin)
        {
            return Host.Matrix2D.About(Host.Matrix2D.Rotation(Angle), origin.X * size.Width + CenterX, origin.Y * size.Height + CenterY);
        }
    }

    public sealed class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1.0;

        public double ScaleY { get; set; } = 1.0;

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        internal override Host.Matrix2D GetMatrix(Size size, Point origin)
        {
            return Host.Matrix2D.About(Host.Matrix2D.Scale(ScaleX, ScaleY), origin.X * size.Width + CenterX, origin.Y * size.Height + CenterY);
        }
    }

    public sealed class CompositeTransform : Transform
    {
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));

        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));

        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(0.0));

        public double Rotation
        {
            get { return (double)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }

        public double TranslateX
        {
            get { return (double)GetValue(TranslateXProperty); }
            set { SetValue(TranslateXProperty, value); }
        }

        public double TranslateY
        {
            get { return (double)GetValue(TranslateYProperty); }
            set { SetValue(TranslateYProperty, value); }
        }

        public double ScaleX { get; set; } = 1.0;

        public double ScaleY { get; set; } = 1.0;

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        internal override Host.Matrix2D GetMatrix(Size size, Point origin)
        {
            var scaleAndRotate = Host.Matrix2D.Scale(ScaleX, ScaleY).Then(Host.Matrix2D.Rotation(Rotation));
            return Host.Matrix2D.About(scaleAndRotate, origin.X * size.Width + CenterX, origin.Y * size.Height + CenterY)
                .Then(Host.Matrix2D.Translation(TranslateX, TranslateY));
        }
    }

    [Markup.ContentProperty(Name = "Children")]
    public sealed class TransformGroup : Transform
    {
        public List<Transform> Children { get; } = new List<Transform>();

        internal override Host.Matrix2D GetMatrix(Size size, Point origin)
        {
            return Children.Aggregate(Host.Matrix2D.Identity, (m, t) => m.Then(t.GetMatrix(size, origin)));
        }
    }

    public abstract class Geometry : DependencyObject
    {
    }

    public sealed class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
    }

    [Markup.ContentProperty(Name = "Figures")]
    public sealed class PathGeometry : Geometry
    {
        public List<PathFigure> Figures { get; } = new List<PathFigure>();
    }

    [Markup.ContentProperty(Name = "Segments")]
    public sealed class PathFigure : DependencyObject
    {
        public Point StartPoint { get; set; }

        public bool IsClosed { get; set; }

        public List<PathSegment> Segments { get; } = new List<PathSegment>();
    }

    public abstract class PathSegment : DependencyObject
    {
    }

    public enum SweepDirection
    {
        Counterclockwise,
        Clockwise,
    }

    public sealed class ArcSegment : PathSegment
    {
        public Point Point { get; set; }

        public Size Size { get; set; }

        public bool IsLargeArc { get; set; }

        public SweepDirection SweepDirection { get; set; }
    }
}

#if SILVERLIGHT
namespace System.Windows.Media.Imaging
#else
namespace Windows.UI.Xaml.Media.Imaging
#endif
{
    public abstract class BitmapSource : ImageSource
    {
        /// <summary>
        /// Zero until the bitmap has a picture.
        /// </summary>
        public int PixelWidth { get; internal set; }

        public int PixelHeight { get; internal set; }
    }

    public sealed partial class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }

        public override string ToString()
        {
            return UriSource != null ? UriSource.ToString() : PixelWidth > 0 ? PixelWidth + "x" + PixelHeight : string.Empty;
        }
    }
}
