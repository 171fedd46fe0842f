// Stand-in for the imaging library's tone curves (Lumia.Imaging.Adjustments): curves through control points, and the filter that applies them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Lumia.Imaging.Adjustments
{
    /// <summary>
    /// How a curve runs between its control points.
    /// </summary>
    public enum CurveInterpolation
    {
        /// <summary>Straight lines from point to point.</summary>
        Linear,
        /// <summary>A monotone cubic (Fritsch–Carlson): smooth, and rising or falling only where the points do.</summary>
        MonotoneCubic,
    }

    /// <summary>
    /// A tone curve: maps 0..255 to 0..255 through its control points. A curve without points is
    /// the identity; one with a single point gives that point's value everywhere. Below the first
    /// point and above the last it stays flat at their values. Values are clamped to 0..255.
    /// A new curve interpolates linearly.
    /// </summary>
    public sealed class Curve
    {
        private readonly SortedList<double, double> m_points = new SortedList<double, double>();

        public Curve()
            : this(CurveInterpolation.Linear)
        {
        }

        public Curve(CurveInterpolation curveInterpolation)
        {
            CurveInterpolation = curveInterpolation;
        }

        /// <summary>
        /// A curve through the points (x and y in 0..255); of two points at one x, the later counts.
        /// </summary>
        public Curve(CurveInterpolation curveInterpolation, Point[] points)
            : this(curveInterpolation)
        {
            foreach (Point point in points)
            {
                m_points[point.X] = point.Y;
            }
        }

        public CurveInterpolation CurveInterpolation { get; set; }

        /// <summary>
        /// Adds a control point, or moves the one at x to y.
        /// </summary>
        public void SetPoint(int x, int y)
        {
            m_points[x] = y;
        }

        /// <summary>
        /// The curve that applies the first curve, then the second to its result: a linear curve
        /// through a point at every x from 0 to 255.
        /// </summary>
        public static Curve Compose(Curve first, Curve second)
        {
            Func<double, double> inner = first.Function(), outer = second.Function();
            return Sampled(x => outer(inner(x)));
        }

        /// <summary>
        /// The curve a fraction alpha of the way from a to b (a at 0, b at 1): a linear curve
        /// through a point at every x from 0 to 255.
        /// </summary>
        public static Curve Interpolate(Curve a, Curve b, double alpha)
        {
            Func<double, double> from = a.Function(), to = b.Function();
            return Sampled(x => from(x) + alpha * (to(x) - from(x)));
        }

        /// <summary>
        /// The curve's value at each of 0..255, rounded.
        /// </summary>
        internal byte[] ToTable()
        {
            Func<double, double> function = Function();
            var table = new byte[256];
            for (int x = 0; x < table.Length; x++)
            {
                table[x] = (byte)Math.Round(function(x));
            }
            return table;
        }

        private static Curve Sampled(Func<double, double> function)
        {
            var curve = new Curve(CurveInterpolation.Linear);
            for (int x = 0; x < 256; x++)
            {
                curve.m_points[x] = function(x);
            }
            return curve;
        }

        /// <summary>
        /// The curve as a function of any x, its value clamped to 0..255.
        /// </summary>
        private Func<double, double> Function()
        {
            int count = m_points.Count;
            if (count == 0)
            {
                return x => Clamp(x);
            }
            var xs = new double[count];
            var ys = new double[count];
            m_points.Keys.CopyTo(xs, 0);
            m_points.Values.CopyTo(ys, 0);
            double[] tangents = CurveInterpolation == CurveInterpolation.MonotoneCubic ? MonotoneTangents(xs, ys) : null;
            return x => Clamp(ValueAt(x, xs, ys, tangents));
        }

        private static double ValueAt(double x, double[] xs, double[] ys, double[] tangents)
        {
            int last = xs.Length - 1;
            if (x <= xs[0])
            {
                return ys[0];
            }
            if (x >= xs[last])
            {
                return ys[last];
            }
            int k = Array.BinarySearch(xs, x);
            if (k >= 0)
            {
                return ys[k];
            }
            k = ~k - 1;
            double h = xs[k + 1] - xs[k], t = (x - xs[k]) / h;
            if (tangents == null)
            {
                return ys[k] + t * (ys[k + 1] - ys[k]);
            }
            double t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * ys[k] + (t3 - 2 * t2 + t) * h * tangents[k]
                + (-2 * t3 + 3 * t2) * ys[k + 1] + (t3 - t2) * h * tangents[k + 1];
        }

        /// <summary>
        /// Fritsch–Carlson tangents: the mean of the neighbouring slopes (0 where they differ in
        /// sign or one is flat), then scaled down where they would overshoot.
        /// </summary>
        private static double[] MonotoneTangents(double[] xs, double[] ys)
        {
            int count = xs.Length;
            var tangents = new double[count];
            if (count < 2)
            {
                return tangents;
            }
            var slopes = new double[count - 1];
            for (int k = 0; k < count - 1; k++)
            {
                slopes[k] = (ys[k + 1] - ys[k]) / (xs[k + 1] - xs[k]);
            }
            tangents[0] = slopes[0];
            tangents[count - 1] = slopes[count - 2];
            for (int k = 1; k < count - 1; k++)
            {
                tangents[k] = slopes[k - 1] * slopes[k] <= 0 ? 0 : (slopes[k - 1] + slopes[k]) / 2;
            }
            for (int k = 0; k < count - 1; k++)
            {
                if (slopes[k] == 0)
                {
                    tangents[k] = 0;
                    tangents[k + 1] = 0;
                    continue;
                }
                double alpha = tangents[k] / slopes[k], beta = tangents[k + 1] / slopes[k];
                double length = alpha * alpha + beta * beta;
                if (length > 9)
                {
                    double tau = 3 / Math.Sqrt(length);
                    tangents[k] = tau * alpha * slopes[k];
                    tangents[k + 1] = tau * beta * slopes[k];
                }
            }
            return tangents;
        }

        private static double Clamp(double value)
        {
            return Math.Max(0, Math.Min(255, value));
        }
    }

    /// <summary>
    /// Maps each pixel's red, green and blue through their curves (a curve not set is the
    /// identity); alpha is kept.
    /// </summary>
    public sealed class CurvesFilter : IFilter
    {
        public CurvesFilter(Curve rgb)
            : this(rgb, rgb, rgb)
        {
        }

        public CurvesFilter(Curve red, Curve green, Curve blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public Curve Red { get; set; }

        public Curve Green { get; set; }

        public Curve Blue { get; set; }

        public IAsyncAction PrepareAsync()
        {
            return Task.CompletedTask.AsAsyncAction();
        }

        /// <summary>
        /// The curves are read as they are when the filter is applied.
        /// </summary>
        public void Apply(IFilterEffect filterEffect)
        {
            byte[] red = (Red ?? new Curve()).ToTable(), green = (Green ?? new Curve()).ToTable(), blue = (Blue ?? new Curve()).ToTable();
            PixelMapping.Apply(filterEffect, pixel =>
                (pixel & 0xff000000) | (uint)red[PixelMapping.Red(pixel)] << 16 | (uint)green[PixelMapping.Green(pixel)] << 8 | blue[PixelMapping.Blue(pixel)]);
        }

        /// <summary>
        /// The image is mapped when the filter is applied, so there is nothing to lock.
        /// </summary>
        public bool Lock(RenderRequest renderRequest)
        {
            return true;
        }
    }
}
