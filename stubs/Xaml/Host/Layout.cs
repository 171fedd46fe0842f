// Part of the UI stand-in: a plain layout that places elements, so that the host can find what a finger
// lands on. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

#if SILVERLIGHT
namespace System.Windows.Host
#else
namespace Windows.UI.Xaml.Host
#endif
{
    internal static class Layout
    {
        public const double WindowWidth = 480;
        public const double WindowHeight = 800;

        private static bool s_dirty = true;
        private static readonly Dictionary<UIElement, Matrix2D> s_world = new Dictionary<UIElement, Matrix2D>();

        public static void Invalidate()
        {
            s_dirty = true;
        }

        /// <summary>
        /// Lays the tree out again if anything changed, and raises SizeChanged where sizes changed.
        /// Returns whether it did.
        /// </summary>
        public static bool Update(UIElement root)
        {
            if (!s_dirty || root == null)
            {
                return false;
            }
            s_dirty = false;
            s_world.Clear();
            var changed = new List<Tuple<FrameworkElement, Size>>();
            Arrange(root, new Rect(0, 0, WindowWidth, WindowHeight), Matrix2D.Identity, false, changed);
            foreach (var change in changed)
            {
                change.Item1.RaiseSizeChanged(change.Item2, new Size(change.Item1.ActualWidth, change.Item1.ActualHeight));
            }
            foreach (var element in s_world.Keys.OfType<FrameworkElement>().ToList())
            {
                element.RaiseLayoutUpdated();
            }
            return true;
        }

        /// <summary>
        /// The element's transform from its own coordinates to the window's.
        /// </summary>
        public static Matrix2D WorldOf(UIElement element)
        {
            Matrix2D m;
            return s_world.TryGetValue(element, out m) ? m : Matrix2D.Identity;
        }

        public static Size SizeOf(UIElement element)
        {
            var fe = element as FrameworkElement;
            return fe != null ? new Size(fe.ActualWidth, fe.ActualHeight) : new Size(0, 0);
        }

        /// <summary>
        /// The window rectangle that holds the element's four corners.
        /// </summary>
        public static Rect BoundsOf(UIElement element)
        {
            var m = WorldOf(element);
            var size = SizeOf(element);
            var corners = new[] { new Point(0, 0), new Point(size.Width, 0), new Point(0, size.Height), new Point(size.Width, size.Height) }
                .Select(m.Apply).ToArray();
            double x = corners.Min(c => c.X), y = corners.Min(c => c.Y);
            return new Rect(x, y, corners.Max(c => c.X) - x, corners.Max(c => c.Y) - y);
        }

        public static bool Contains(UIElement element, Point windowPoint)
        {
            var local = WorldOf(element).Inverse().Apply(windowPoint);
            var size = SizeOf(element);
            return local.X >= 0 && local.Y >= 0 && local.X <= size.Width && local.Y <= size.Height;
        }

        public static Size Measure(UIElement element)
        {
            if (element.Visibility == Visibility.Collapsed)
            {
                return new Size(0, 0);
            }
            var fe = element as FrameworkElement;
            double width = fe != null ? fe.Width : double.NaN;
            double height = fe != null ? fe.Height : double.NaN;
            if (double.IsNaN(width) || double.IsNaN(height))
            {
                var content = MeasureContent(element);
                width = double.IsNaN(width) ? content.Width : width;
                height = double.IsNaN(height) ? content.Height : height;
            }
            return new Size(Math.Max(0, width), Math.Max(0, height));
        }

        private static Size MeasureContent(UIElement element)
        {
            var text = element as Controls.TextBlock;
            if (text != null)
            {
                return new Size((text.Text ?? string.Empty).Length * text.FontSize * 0.5, text.FontSize * 1.33);
            }
            if (element is Controls.Canvas)
            {
                return new Size(0, 0);
            }
            var grid = element as Controls.Grid;
            if (grid != null)
            {
                // Each column and row as wide as it is set, or as its widest child.
                return new Size(Sum(grid.ColumnDefinitions.Select(c => c.Width).ToList(), grid, Controls.Grid.ColumnProperty, true),
                    Sum(grid.RowDefinitions.Select(r => r.Height).ToList(), grid, Controls.Grid.RowProperty, false));
            }
            var sizes = element.VisualChildren.Select(child => Outer(child, Measure(child))).ToList();
            if (sizes.Count == 0)
            {
#if SILVERLIGHT
                // A button that shows only its template's icon, drawn by nothing here, is a finger's
                // touch target: five to the screen's width.
                return element is Controls.Primitives.ButtonBase ? new Size(96, 96) : new Size(0, 0);
#else
                return new Size(0, 0);
#endif
            }
            if (element is Controls.ScrollViewer)
            {
                // Its content scrolls within the screen.
                return new Size(Math.Min(WindowWidth, sizes[0].Width), Math.Min(WindowHeight, sizes[0].Height));
            }
            var stack = element as Controls.StackPanel;
            if (stack != null && stack.Orientation == Controls.Orientation.Vertical)
            {
                return new Size(sizes.Max(s => s.Width), sizes.Sum(s => s.Height));
            }
            if (stack != null)
            {
                return new Size(sizes.Sum(s => s.Width), sizes.Max(s => s.Height));
            }
            return new Size(sizes.Max(s => s.Width), sizes.Max(s => s.Height));
        }

        private static Size Outer(UIElement element, Size size)
        {
            var margin = (element as FrameworkElement)?.Margin ?? new Thickness();
            return new Size(size.Width + margin.Left + margin.Right, size.Height + margin.Top + margin.Bottom);
        }

        private static void Arrange(UIElement element, Rect slot, Matrix2D parent, bool sizeToContent, List<Tuple<FrameworkElement, Size>> changed)
        {
            var fe = element as FrameworkElement;
            var margin = fe != null ? fe.Margin : new Thickness();
            slot = new Rect(slot.X + margin.Left, slot.Y + margin.Top,
                Math.Max(0, slot.Width - margin.Left - margin.Right), Math.Max(0, slot.Height - margin.Top - margin.Bottom));
            var desired = Measure(element);
            double width = desired.Width, height = desired.Height;
            double x = slot.X, y = slot.Y;
            if (!sizeToContent && fe != null)
            {
                if (double.IsNaN(fe.Width) && fe.HorizontalAlignment == HorizontalAlignment.Stretch)
                {
                    width = slot.Width;
                }
                if (double.IsNaN(fe.Height) && fe.VerticalAlignment == VerticalAlignment.Stretch)
                {
                    height = slot.Height;
                }
                x += Align((int)fe.HorizontalAlignment, slot.Width - width);
                y += Align((int)fe.VerticalAlignment, slot.Height - height);
            }
            if (fe != null)
            {
                var previous = new Size(fe.ActualWidth, fe.ActualHeight);
                fe.ActualWidth = width;
                fe.ActualHeight = height;
                if (previous.Width != width || previous.Height != height)
                {
                    changed.Add(Tuple.Create(fe, previous));
                }
            }
            var own = element.RenderTransform != null
                ? element.RenderTransform.GetMatrix(new Size(width, height), element.RenderTransformOrigin)
                : Matrix2D.Identity;
            var world = own.Then(Matrix2D.Translation(x, y)).Then(parent);
            s_world[element] = world;
            ArrangeChildren(element, width, height, world, changed);
        }

        private static double Align(int alignment, double room)
        {
            // Left/Top, Center, Right/Bottom, Stretch: a stretched element narrower than its slot is centred.
            return alignment == 0 ? 0 : alignment == 2 ? room : room / 2;
        }

        private static void ArrangeChildren(UIElement element, double width, double height, Matrix2D world, List<Tuple<FrameworkElement, Size>> changed)
        {
            var children = element.VisualChildren.ToList();
            if (element is Controls.Canvas)
            {
                foreach (var child in children)
                {
                    var size = Outer(child, Measure(child));
                    Arrange(child, new Rect(Controls.Canvas.GetLeft(child), Controls.Canvas.GetTop(child), size.Width, size.Height), world, true, changed);
                }
                return;
            }
            var stack = element as Controls.StackPanel;
            if (stack != null)
            {
                double offset = 0;
                foreach (var child in children)
                {
                    var size = Outer(child, Measure(child));
                    var slot = stack.Orientation == Controls.Orientation.Vertical
                        ? new Rect(0, offset, width, size.Height)
                        : new Rect(offset, 0, size.Width, height);
                    offset += stack.Orientation == Controls.Orientation.Vertical ? size.Height : size.Width;
                    Arrange(child, slot, world, false, changed);
                }
                return;
            }
            var grid = element as Controls.Grid;
            if (grid != null)
            {
                var columns = Split(grid.ColumnDefinitions.Select(c => c.Width).ToList(), width, children, Controls.Grid.ColumnProperty, true);
                var rows = Split(grid.RowDefinitions.Select(r => r.Height).ToList(), height, children, Controls.Grid.RowProperty, false);
                foreach (var child in children)
                {
                    int column = Math.Min((int)child.GetValue(Controls.Grid.ColumnProperty), columns.Length - 2);
                    int row = Math.Min((int)child.GetValue(Controls.Grid.RowProperty), rows.Length - 2);
                    int columnEnd = Math.Min(column + (int)child.GetValue(Controls.Grid.ColumnSpanProperty), columns.Length - 1);
                    int rowEnd = Math.Min(row + (int)child.GetValue(Controls.Grid.RowSpanProperty), rows.Length - 1);
                    Arrange(child, new Rect(columns[column], rows[row], columns[columnEnd] - columns[column], rows[rowEnd] - rows[row]), world, false, changed);
                }
                return;
            }
            var viewer = element as Controls.ScrollViewer;
            foreach (var child in children)
            {
                var slot = new Rect(0, 0, width, height);
                if (viewer != null)
                {
                    var size = Outer(child, Measure(child));
                    slot = new Rect(-viewer.HorizontalOffset, -viewer.VerticalOffset, Math.Max(width, size.Width), Math.Max(height, size.Height));
                }
#if SILVERLIGHT
                // A phone page lies above its application bar.
                slot.Height -= (child as Microsoft.Phone.Controls.PhoneApplicationPage)?.ApplicationBarHeight ?? 0;
#endif
                Arrange(child, slot, world, false, changed);
            }
        }

        /// <summary>
        /// The size of a grid's columns or rows: each fixed one as set, the others as their largest
        /// child.
        /// </summary>
        private static double Sum(List<Controls.GridLength> lengths, Controls.Grid grid, DependencyProperty index, bool horizontal)
        {
            var sizes = Largest(grid.VisualChildren, Math.Max(1, lengths.Count), index, horizontal);
            for (int i = 0; i < lengths.Count; i++)
            {
                if (lengths[i].GridUnitType == Controls.GridUnitType.Pixel)
                {
                    sizes[i] = lengths[i].Value;
                }
            }
            return sizes.Sum();
        }

        /// <summary>
        /// The size of the largest child of each of a grid's count columns or rows; a child past
        /// the last is in the last, as it is arranged.
        /// </summary>
        private static double[] Largest(IEnumerable<UIElement> children, int count, DependencyProperty index, bool horizontal)
        {
            var sizes = new double[count];
            foreach (var child in children)
            {
                var size = Outer(child, Measure(child));
                int i = Math.Min((int)child.GetValue(index), count - 1);
                sizes[i] = Math.Max(sizes[i], horizontal ? size.Width : size.Height);
            }
            return sizes;
        }

        /// <summary>
        /// The start of each grid row or column, and the end of the last.
        /// </summary>
        private static double[] Split(List<Controls.GridLength> lengths, double total, List<UIElement> children, DependencyProperty index, bool horizontal)
        {
            if (lengths.Count == 0)
            {
                lengths.Add(new Controls.GridLength(1, Controls.GridUnitType.Star));
            }
            var sizes = new double[lengths.Count];
            var largest = Largest(children, lengths.Count, index, horizontal);
            for (int i = 0; i < lengths.Count; i++)
            {
                if (lengths[i].GridUnitType == Controls.GridUnitType.Pixel)
                {
                    sizes[i] = lengths[i].Value;
                }
                else if (lengths[i].GridUnitType == Controls.GridUnitType.Auto)
                {
                    sizes[i] = largest[i];
                }
            }
            double stars = lengths.Where(l => l.GridUnitType == Controls.GridUnitType.Star).Sum(l => l.Value);
            double left = Math.Max(0, total - sizes.Sum());
            for (int i = 0; i < lengths.Count; i++)
            {
                if (lengths[i].GridUnitType == Controls.GridUnitType.Star)
                {
                    sizes[i] = stars > 0 ? left * lengths[i].Value / stars : 0;
                }
            }
            var starts = new double[lengths.Count + 1];
            for (int i = 0; i < lengths.Count; i++)
            {
                starts[i + 1] = starts[i] + sizes[i];
            }
            return starts;
        }
    }
}
