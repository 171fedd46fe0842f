// Stand-in for the UI framework's shapes, shared by the Windows Runtime and the Silverlight stand-ins.
#if SILVERLIGHT
namespace System.Windows.Shapes
#else
namespace Windows.UI.Xaml.Shapes
#endif
{
    public abstract class Shape : FrameworkElement
    {
        public Media.Brush Fill { get; set; }

        public Media.Brush Stroke { get; set; }

        public double StrokeThickness { get; set; } = 1.0;
    }

    public sealed class Rectangle : Shape
    {
        public double RadiusX { get; set; }

        public double RadiusY { get; set; }
    }

    public sealed class Ellipse : Shape
    {
    }

    public sealed class Line : Shape
    {
        public double X1 { get; set; }

        public double Y1 { get; set; }

        public double X2 { get; set; }

        public double Y2 { get; set; }
    }

    public class Path : Shape
    {
        public Media.Geometry Data { get; set; }
    }
}
