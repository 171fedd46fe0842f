// Stand-in for the single-photo viewer library's reframe control (SinglePhotoViewerUserControl.SinglePhotoViewerUserControl): it keeps the picture and the crop a renderer draws on the page's background grid, moves and sizes the crop by finger, and draws nothing.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Windows.Storage.Streams;
using Point = Windows.Foundation.Point;
using Size = Windows.Foundation.Size;

namespace SinglePhotoViewerUserControl
{
    /// <summary>
    /// The crop is a rectangle of the picture turned by its angle about its centre: in picture
    /// pixels a centre, a width and a height along its own sides, and an angle in radians. The
    /// region of interest gives the centre as fractions of the picture's width and height, and the
    /// crop's width and height as fractions of the picture's width and height (the reframe reads it
    /// so). The crop always lies wholly inside the picture.
    ///
    /// The picture is shown upright, fitted into the grid as the page lays it out (the screen's
    /// 480 x 800 while the grid has no size). A finger dragged on the grid takes the crop's centre
    /// along with it; a pinch multiplies the crop's sides by its scale about the centre. A crop that
    /// grows past the picture shrinks back to fit, and a centre that goes too near an edge stops
    /// there. No side gets shorter than one picture pixel. Every change raises
    /// RegionOfInterestChanged with the new region, on the thread that made it. While interaction
    /// is disabled, or before there is a picture, nothing changes.
    /// </summary>
    public class SinglePhotoViewerUserControl : UserControl
    {
        private const double MinimumSide = 1;
        /// <summary>
        /// The part of the picture's size within which a crop counts as inside, for rounding errors.
        /// </summary>
        private const double Slack = 1e-9;
        private const double ScreenWidth = 480;
        private const double ScreenHeight = 800;

        private readonly object m_lock = new object();
        private readonly ContentProvider m_contentProvider;
        private DrawingSurfaceBackgroundGrid m_grid;
        private bool m_drawing;
        private bool m_interactionEnabled = true;
        private System.Windows.Point? m_pointer;
        private PageOrientation m_orientation = PageOrientation.Portrait;

        private string m_name;
        private IBuffer m_jpeg;
        private double m_imageWidth;
        private double m_imageHeight;
        private Crop m_crop;

        /// <summary>
        /// The flag is what the caller gives (false); the stand-in keeps nothing of it.
        /// </summary>
        public SinglePhotoViewerUserControl(bool standalone)
        {
            m_contentProvider = new ContentProvider(this);
        }

        public event EventHandler<RegionOfInterestChangedEventArgs> RegionOfInterestChanged;

        /// <summary>
        /// The page's background grid the control draws on and takes the fingers from: setting it
        /// installs the control's drawing there and listens to the grid's mouse and pinch events;
        /// null, or another grid, lets the former one go.
        /// </summary>
        public DrawingSurfaceBackgroundGrid Grid
        {
            get { return m_grid; }
            set
            {
                if (value == m_grid && (value == null || m_drawing))
                {
                    return;
                }
                DeInitDrawingSurface();
                m_grid = value;
                if (m_grid != null)
                {
                    m_grid.MouseLeftButtonDown += OnMouseLeftButtonDown;
                    m_grid.MouseMove += OnMouseMove;
                    m_grid.MouseLeftButtonUp += OnMouseLeftButtonUp;
                    m_grid.ManipulationDelta += OnManipulationDelta;
                    m_grid.SetBackgroundContentProvider(m_contentProvider);
                    m_drawing = true;
                }
            }
        }

        /// <summary>
        /// The language of the control's texts; nothing is drawn, so it is only kept.
        /// </summary>
        public CultureInfo Locale { get; set; }

        /// <summary>
        /// Whether the renderer draws every frame; nothing is drawn, so it is only kept.
        /// </summary>
        public bool ContinuousRendering { get; set; }

        /// <summary>
        /// The page's orientation: the picture is shown upright on the page as laid out; a grid
        /// with no size yet stands for the screen turned with the page.
        /// </summary>
        public void SetOrientation(PageOrientation orientation)
        {
            lock (m_lock)
            {
                m_orientation = orientation;
            }
        }

        /// <summary>
        /// Takes the picture (its name, its JPEG bytes and its size in pixels) and the region to
        /// start from, the whole picture for null. A region that does not lie inside the picture is
        /// fitted into it, and that change is raised. The caller passes false, 0, 50334228, false and
        /// null for the last five; the stand-in keeps none of them.
        /// </summary>
        public void SetContent(string name, IBuffer jpeg, RegionOfInterest regionOfInterest, Size imageSize,
            bool firstFlag, int firstValue, int secondValue, bool secondFlag, object tag)
        {
            if (!(imageSize.Width > 0) || !(imageSize.Height > 0))
            {
                throw new ArgumentOutOfRangeException("imageSize", "A picture needs a width and a height.");
            }
            RegionOfInterest given = regionOfInterest ?? new RegionOfInterest(new Point(0.5, 0.5), new Size(1, 1), 0f);
            RegionOfInterest fitted;
            lock (m_lock)
            {
                m_name = name;
                m_jpeg = jpeg;
                m_imageWidth = imageSize.Width;
                m_imageHeight = imageSize.Height;
                Crop crop = new Crop(given.Center.X * m_imageWidth, given.Center.Y * m_imageHeight,
                    given.Size.Width * m_imageWidth, given.Size.Height * m_imageHeight, given.Angle);
                m_crop = Fit(crop);
                fitted = m_crop.Equals(crop) ? null : ToRegion(m_crop);
            }
            if (fitted != null)
            {
                RaiseChanged(fitted);
            }
        }

        /// <summary>
        /// Off, the fingers, the aspect and the turn change nothing; on at first.
        /// </summary>
        public void SetInteractionEnabled(bool enabled)
        {
            lock (m_lock)
            {
                m_interactionEnabled = enabled;
            }
        }

        /// <summary>
        /// Takes the control's drawing off the grid and stops listening to its fingers.
        /// </summary>
        public void DeInitDrawingSurface()
        {
            m_pointer = null;
            if (m_grid == null || !m_drawing)
            {
                return;
            }
            m_grid.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            m_grid.MouseMove -= OnMouseMove;
            m_grid.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            m_grid.ManipulationDelta -= OnManipulationDelta;
            m_grid.SetBackgroundContentProvider(null);
            m_drawing = false;
        }

        /// <summary>
        /// Makes the crop the largest of that aspect (its width over its height, in picture pixels)
        /// that keeps its centre and angle and lies inside the picture. False, and nothing changes,
        /// for an aspect that is not a positive number, one that leaves a side shorter than a pixel
        /// there, while interaction is disabled or before there is a picture.
        /// </summary>
        public bool SetCropAspect(float fraction)
        {
            if (!(fraction > 0) || float.IsInfinity(fraction))
            {
                return false;
            }
            RegionOfInterest changed;
            lock (m_lock)
            {
                if (!CanChange())
                {
                    return false;
                }
                Crop crop = m_crop;
                Turn turn = Turn.Of(crop.Angle);
                double roomX = Math.Min(crop.X, m_imageWidth - crop.X);
                double roomY = Math.Min(crop.Y, m_imageHeight - crop.Y);
                double height = Math.Min(2 * roomX / (turn.Cos * fraction + turn.Sin), 2 * roomY / (turn.Sin * fraction + turn.Cos));
                double width = fraction * height;
                if (!(width >= MinimumSide) || !(height >= MinimumSide))
                {
                    return false;
                }
                changed = Change(new Crop(crop.X, crop.Y, width, height, crop.Angle));
            }
            RaiseChanged(changed);
            return true;
        }

        /// <summary>
        /// Turns the crop a quarter (π/2 radians more, kept below 2π) about its centre and swaps its
        /// sides, so that it keeps the same part of the picture and the result turns from landscape
        /// to portrait or back; it stays inside the picture as it was.
        /// </summary>
        public void RotateNext90()
        {
            RegionOfInterest changed;
            lock (m_lock)
            {
                if (!CanChange())
                {
                    return;
                }
                Crop crop = m_crop;
                double angle = (crop.Angle + Math.PI / 2) % (2 * Math.PI);
                changed = Change(new Crop(crop.X, crop.Y, crop.Height, crop.Width, (float)angle));
            }
            RaiseChanged(changed);
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_pointer = e.GetPosition(m_grid);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            MovePointer(e.GetPosition(m_grid));
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MovePointer(e.GetPosition(m_grid));
            m_pointer = null;
        }

        /// <summary>
        /// A pinch step sizes the crop by its scale; a one-finger step moves it through the mouse
        /// events.
        /// </summary>
        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            PinchManipulation pinch = e.PinchManipulation;
            if (pinch == null || !(pinch.DeltaScale > 0) || double.IsInfinity(pinch.DeltaScale))
            {
                return;
            }
            RegionOfInterest changed;
            lock (m_lock)
            {
                if (!CanChange())
                {
                    return;
                }
                Crop crop = m_crop;
                double scale = Math.Max(pinch.DeltaScale, MinimumSide / Math.Min(crop.Width, crop.Height));
                changed = Change(new Crop(crop.X, crop.Y, crop.Width * scale, crop.Height * scale, crop.Angle));
            }
            RaiseChanged(changed);
        }

        /// <summary>
        /// While the finger is down, the crop's centre follows it over the fitted picture.
        /// </summary>
        private void MovePointer(System.Windows.Point point)
        {
            if (m_pointer == null)
            {
                return;
            }
            System.Windows.Point last = m_pointer.Value;
            m_pointer = point;
            RegionOfInterest changed;
            lock (m_lock)
            {
                if (!CanChange())
                {
                    return;
                }
                double pixels = PicturePixelsPerGridPixel();
                Crop crop = m_crop;
                changed = Change(new Crop(crop.X + (point.X - last.X) * pixels, crop.Y + (point.Y - last.Y) * pixels,
                    crop.Width, crop.Height, crop.Angle));
            }
            RaiseChanged(changed);
        }

        /// <summary>
        /// How many picture pixels one of the grid's spans when the picture is fitted into it; a grid
        /// with no size yet stands for the screen, turned with the page.
        /// </summary>
        private double PicturePixelsPerGridPixel()
        {
            double width = m_grid != null ? m_grid.ActualWidth : 0;
            double height = m_grid != null ? m_grid.ActualHeight : 0;
            if (!(width > 0) || !(height > 0))
            {
                var screen = Application.Current != null ? Application.Current.Host.Content : null;
                width = screen != null ? screen.ActualWidth : ScreenWidth;
                height = screen != null ? screen.ActualHeight : ScreenHeight;
                if (m_orientation == PageOrientation.Landscape || m_orientation == PageOrientation.LandscapeLeft
                    || m_orientation == PageOrientation.LandscapeRight)
                {
                    double side = width;
                    width = height;
                    height = side;
                }
            }
            return Math.Max(m_imageWidth / width, m_imageHeight / height);
        }

        private bool CanChange()
        {
            return m_interactionEnabled && m_imageWidth > 0;
        }

        /// <summary>
        /// Fits the crop and keeps it; the new region, or null when nothing changed.
        /// </summary>
        private RegionOfInterest Change(Crop crop)
        {
            Crop fitted = Fit(crop);
            if (fitted.Equals(m_crop))
            {
                return null;
            }
            m_crop = fitted;
            return ToRegion(fitted);
        }

        /// <summary>
        /// The crop shrunk about its centre until the rectangle holding its four corners is no
        /// larger than the picture, then moved the least that puts it inside.
        /// </summary>
        private Crop Fit(Crop crop)
        {
            Turn turn = Turn.Of(crop.Angle);
            double width = Math.Max(crop.Width, MinimumSide);
            double height = Math.Max(crop.Height, MinimumSide);
            double halfX = (turn.Cos * width + turn.Sin * height) / 2;
            double halfY = (turn.Sin * width + turn.Cos * height) / 2;
            double shrink = Math.Min(1, Math.Min(m_imageWidth / 2 / halfX, m_imageHeight / 2 / halfY));
            if (shrink < 1 - Slack)
            {
                width *= shrink;
                height *= shrink;
                halfX *= shrink;
                halfY *= shrink;
            }
            return new Crop(Clamp(crop.X, halfX, m_imageWidth), Clamp(crop.Y, halfY, m_imageHeight),
                width, height, crop.Angle);
        }

        /// <summary>
        /// The centre on one axis, kept half the crop's extent from both ends of the picture's
        /// length; the middle when the crop spans it all. Rounding errors within the slack are left.
        /// </summary>
        private static double Clamp(double centre, double half, double length)
        {
            double min = half, max = length - half, slack = Slack * length;
            if (min >= max)
            {
                return length / 2;
            }
            return centre < min - slack ? min : centre > max + slack ? max : centre;
        }

        private RegionOfInterest ToRegion(Crop crop)
        {
            return new RegionOfInterest(new Point(crop.X / m_imageWidth, crop.Y / m_imageHeight),
                new Size(crop.Width / m_imageWidth, crop.Height / m_imageHeight), crop.Angle);
        }

        private void RaiseChanged(RegionOfInterest regionOfInterest)
        {
            var handler = RegionOfInterestChanged;
            if (regionOfInterest != null && handler != null)
            {
                handler(this, new RegionOfInterestChangedEventArgs(regionOfInterest));
            }
        }

        /// <summary>
        /// The picture's name and size and the region, e.g. "photo.jpg 4000x3000, region centre
        /// 0.5,0.5 size 0.75x1.333 angle 1.571 rad".
        /// </summary>
        private string Describe()
        {
            lock (m_lock)
            {
                if (m_imageWidth == 0)
                {
                    return "no picture";
                }
                RegionOfInterest region = ToRegion(m_crop);
                return string.Format(CultureInfo.InvariantCulture, "{0} {1}x{2}, region centre {3:0.###},{4:0.###} size {5:0.###}x{6:0.###} angle {7:0.###} rad",
                    m_name, m_imageWidth, m_imageHeight, region.Center.X, region.Center.Y, region.Size.Width, region.Size.Height, region.Angle);
            }
        }

        /// <summary>
        /// The crop in picture pixels: its centre, its sides and its angle in radians.
        /// </summary>
        private readonly struct Crop : IEquatable<Crop>
        {
            public Crop(double x, double y, double width, double height, float angle)
            {
                X = x;
                Y = y;
                Width = width;
                Height = height;
                Angle = angle;
            }

            public double X { get; }

            public double Y { get; }

            public double Width { get; }

            public double Height { get; }

            public float Angle { get; }

            public bool Equals(Crop other)
            {
                return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height && Angle == other.Angle;
            }

            public override bool Equals(object obj)
            {
                return obj is Crop && Equals((Crop)obj);
            }

            public override int GetHashCode()
            {
                return HashCode.Combine(X, Y, Width, Height, Angle);
            }
        }

        /// <summary>
        /// The sizes of an angle's cosine and sine, exact at the quarter turns.
        /// </summary>
        private readonly struct Turn
        {
            private const double Exact = 1e-6;

            private Turn(double cos, double sin)
            {
                Cos = cos;
                Sin = sin;
            }

            public double Cos { get; }

            public double Sin { get; }

            public static Turn Of(float angle)
            {
                double cos = Math.Abs(Math.Cos(angle));
                double sin = Math.Abs(Math.Sin(angle));
                return cos < Exact ? new Turn(0, 1) : sin < Exact ? new Turn(1, 0) : new Turn(cos, sin);
            }
        }

        /// <summary>
        /// What the page's background grid is given to draw the control with.
        /// </summary>
        private sealed class ContentProvider
        {
            private readonly SinglePhotoViewerUserControl m_control;

            public ContentProvider(SinglePhotoViewerUserControl control)
            {
                m_control = control;
            }

            public override string ToString()
            {
                return m_control.Describe();
            }
        }
    }
}
