// Stand-in for the D3D image viewer renderer (Lumia.ImageViewer.Native.ImageViewerD3D): it keeps the layers' images and the zoom, pan and rotation a renderer draws with, and draws nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Lumia.ImageViewer.Native
{
    /// <summary>
    /// The image is fitted into the render area (RenderResolution, its axes swapped at 90 and 270
    /// degrees), scaled by the zoom level about the area's centre and moved by the offset. The
    /// offset is in render pixels, X to the right and Y upward, and turns with the view the way
    /// ImageViewerControl.MapToImageCoordinates reads it. On an axis that the image does not fill it
    /// stays centred; on an axis it overflows it moves freely, or only as far as its edges with
    /// StopAtBounds. Points given to the viewer are in the page's pixels.
    /// </summary>
    public sealed class ImageViewerD3D : IImageViewer
    {
        private readonly object m_lock = new object();
        private readonly Queue<Action> m_actions = new Queue<Action>();
        private readonly LayerState[] m_layers;
        private bool m_running;

        private Size m_renderResolution;
        private int m_imageWidth;
        private int m_imageHeight;
        private double m_zoomLevel = 1.0;
        private double m_maxZoomLevel = double.PositiveInfinity;
        private double m_temporaryMaxZoomLevelDelta;
        private double m_temporaryMinZoomLevelDelta;
        private Point m_offset;
        private Rotation m_rotation;
        private double m_angle;
        private BoundsBehaviour m_boundsBehaviour;
        private bool m_panWhenInRotation;
        private bool m_rotationEnabled;
        private bool m_zoomingEnabled = true;
        private bool m_movingEnabled = true;
        private bool m_isTurning;
        private Point? m_pointer;
        private ImageOrientationChangedDelegate m_imageOrientationChanged;

        public ImageViewerD3D()
        {
            m_layers = new LayerState[Enum.GetValues<Layer>().Length];
            for (int i = 0; i < m_layers.Length; i++)
            {
                m_layers[i] = new LayerState { IsShown = (Layer)i == Layer.DefaultLayer, Opacity = 1f };
            }
        }

        /// <summary>
        /// The size of the area the image is fitted into, in the page's pixels.
        /// </summary>
        public Size RenderResolution
        {
            get
            {
                lock (m_lock)
                {
                    return m_renderResolution;
                }
            }
            set
            {
                Change(() => m_renderResolution = value);
            }
        }

        /// <summary>
        /// The screen's size in physical pixels; nothing is drawn, so it is only kept.
        /// </summary>
        public Size NativeResolution { get; set; }

        /// <summary>
        /// Runs the action on the rendering thread: the queued actions run one at a time, in the
        /// order they were queued, on a pool thread. An action that throws is reported on standard
        /// error, and the next one runs.
        /// </summary>
        public void BeginInvoke(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            lock (m_actions)
            {
                m_actions.Enqueue(action);
                if (m_running)
                {
                    return;
                }
                m_running = true;
            }
            ThreadPool.QueueUserWorkItem(_ => RunActions());
        }

        /// <summary>
        /// Nothing is drawn, so the screen's size is not needed: the image is placed in the render
        /// resolution.
        /// </summary>
        public void SetScreenDimensions(int width, int height)
        {
        }

        /// <summary>
        /// The object that draws the viewer behind the page; its ToString describes what it shows.
        /// </summary>
        public object CreateFullscreenContentProvider()
        {
            return new ContentProvider(this);
        }

        /// <summary>
        /// Copies the image's bytes into the layer. The image's size also sets how the view is fitted.
        /// </summary>
        public void SetImageNow(int width, int height, IBuffer buffer, Layer layer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentOutOfRangeException("width", "An image needs a width and a height.");
            }
            byte[] pixels = buffer.ToArray();
            Change(() =>
            {
                LayerState state = m_layers[(int)layer];
                state.Width = width;
                state.Height = height;
                state.Pixels = pixels;
                m_imageWidth = width;
                m_imageHeight = height;
            });
        }

        public void Show(Layer layer)
        {
            lock (m_lock)
            {
                m_layers[(int)layer].IsShown = true;
            }
        }

        public void Hide(Layer layer)
        {
            lock (m_lock)
            {
                m_layers[(int)layer].IsShown = false;
            }
        }

        /// <summary>
        /// Drops the layer's image; whether the layer is shown stays as it was.
        /// </summary>
        public void Clear(Layer layer)
        {
            lock (m_lock)
            {
                LayerState state = m_layers[(int)layer];
                state.Width = 0;
                state.Height = 0;
                state.Pixels = null;
            }
        }

        public void SetOpacity(Layer layer, float opacity)
        {
            lock (m_lock)
            {
                m_layers[(int)layer].Opacity = opacity;
            }
        }

        /// <summary>
        /// The highest zoom level; a higher current zoom comes down to it.
        /// </summary>
        public void SetMaxZoomLevel(double maxZoomLevel)
        {
            Change(() =>
            {
                m_maxZoomLevel = maxZoomLevel;
                Size area = DisplayArea();
                ZoomAbout(new Point(area.Width / 2, area.Height / 2), ClampZoom(m_zoomLevel, 1.0, m_maxZoomLevel));
            });
        }

        /// <summary>
        /// How far past 1 and the maximum a pinch may take the zoom level; it comes back when the
        /// pinch ends.
        /// </summary>
        public void SetTemporaryMaxZoomLevelDelta(double delta)
        {
            lock (m_lock)
            {
                m_temporaryMaxZoomLevelDelta = delta;
            }
        }

        public void SetTemporaryMinZoomLevelDelta(double delta)
        {
            lock (m_lock)
            {
                m_temporaryMinZoomLevelDelta = delta;
            }
        }

        public void SetBoundsBehaivior(BoundsBehaviour boundsBehaviour)
        {
            Change(() => m_boundsBehaviour = boundsBehaviour);
        }

        /// <summary>
        /// Whether a finger pans the image while a pinch is turning it.
        /// </summary>
        public void SetPanWhenInRotation(bool panWhenInRotation)
        {
            lock (m_lock)
            {
                m_panWhenInRotation = panWhenInRotation;
            }
        }

        /// <summary>
        /// Whether a pinch turns the image; off at first.
        /// </summary>
        public void SetRotationEnabled(bool rotationEnabled)
        {
            lock (m_lock)
            {
                m_rotationEnabled = rotationEnabled;
            }
        }

        /// <summary>
        /// Whether a pinch zooms; on at first.
        /// </summary>
        public void SetZoomingEnabled(bool zoomingEnabled)
        {
            lock (m_lock)
            {
                m_zoomingEnabled = zoomingEnabled;
            }
        }

        /// <summary>
        /// Whether a finger pans the image; on at first.
        /// </summary>
        public void SetMovingEnabled(bool movingEnabled)
        {
            lock (m_lock)
            {
                m_movingEnabled = movingEnabled;
            }
        }

        /// <summary>
        /// The callback told of each change of the image's offset, rotation or zoom level, on the
        /// thread that made it; null stops it.
        /// </summary>
        public void SetImageOrientationChangedDelegate(ImageOrientationChangedDelegate imageOrientationChanged)
        {
            lock (m_lock)
            {
                m_imageOrientationChanged = imageOrientationChanged;
            }
        }

        public double GetZoomLevel()
        {
            lock (m_lock)
            {
                return m_zoomLevel;
            }
        }

        public Point GetOffsetPosition()
        {
            lock (m_lock)
            {
                return m_offset;
            }
        }

        public Rotation GetRotation()
        {
            lock (m_lock)
            {
                return m_rotation;
            }
        }

        /// <summary>
        /// Zooms to the level, kept within 1 and the maximum, keeping the image's point under the
        /// page's point where it is.
        /// </summary>
        public void ZoomAt(Point point, double zoomLevel)
        {
            Change(() => ZoomAbout(point, ClampZoom(zoomLevel, 1.0, m_maxZoomLevel)));
        }

        public void ResetZoomLevel()
        {
            Change(() =>
            {
                m_zoomLevel = 1.0;
                m_offset = new Point();
            });
        }

        /// <summary>
        /// Turns the view at once, as nothing is drawn to animate.
        /// </summary>
        public void SetRotation(Rotation rotation)
        {
            Change(() => m_rotation = rotation);
        }

        public void SetRotationNow(Rotation rotation)
        {
            Change(() => m_rotation = rotation);
        }

        public void OnPointerPressed(Point point)
        {
            lock (m_lock)
            {
                m_pointer = point;
            }
        }

        /// <summary>
        /// While the pointer is down, the image follows it if moving is on.
        /// </summary>
        public void OnPointerMoved(Point point)
        {
            Change(() => MovePointer(point));
        }

        public void OnPointerReleased(Point point)
        {
            Change(() =>
            {
                MovePointer(point);
                m_pointer = null;
            });
        }

        public void OnManipulationStarted(Point point)
        {
            lock (m_lock)
            {
                m_isTurning = false;
            }
        }

        /// <summary>
        /// A pinch step: the scale multiplies the zoom level about the origin, within the maximum
        /// and 1 widened by the temporary deltas, if zooming is on; the angle, in radians, turns the
        /// image if rotation is on.
        /// </summary>
        public void OnManipulationDelta(Point origin, double scale, double angle)
        {
            Change(() =>
            {
                if (m_zoomingEnabled && scale > 0)
                {
                    ZoomAbout(origin, ClampZoom(m_zoomLevel * scale,
                        1.0 - m_temporaryMinZoomLevelDelta, m_maxZoomLevel + m_temporaryMaxZoomLevelDelta));
                }
                if (m_rotationEnabled && angle != 0)
                {
                    m_angle += angle;
                    m_isTurning = true;
                }
            });
        }

        /// <summary>
        /// A zoom level left outside 1 and the maximum by the pinch comes back within them.
        /// </summary>
        public void OnManipulationFinished(Point point)
        {
            Change(() =>
            {
                m_isTurning = false;
                ZoomAbout(point, ClampZoom(m_zoomLevel, 1.0, m_maxZoomLevel));
            });
        }

        /// <summary>
        /// Each layer holding an image or shown, with its image's size, then the zoom level, offset
        /// and rotation, e.g. "DefaultLayer 640x480, Edits 640x480 hidden; zoom 1 at 0,0, 0 degrees".
        /// </summary>
        public override string ToString()
        {
            lock (m_lock)
            {
                var layers = new List<string>();
                foreach (Layer layer in Enum.GetValues<Layer>())
                {
                    LayerState state = m_layers[(int)layer];
                    if (state.Pixels == null && !state.IsShown)
                    {
                        continue;
                    }
                    string text = layer + (state.Pixels == null ? " empty" : " " + state.Width + "x" + state.Height);
                    if (!state.IsShown)
                    {
                        text += " hidden";
                    }
                    if (state.Opacity != 1f)
                    {
                        text += " opacity " + state.Opacity.ToString(CultureInfo.InvariantCulture);
                    }
                    layers.Add(text);
                }
                return string.Format(CultureInfo.InvariantCulture, "{0}; zoom {1:0.##} at {2:0.#},{3:0.#}, {4:0.#} degrees",
                    layers.Count == 0 ? "no layers" : string.Join(", ", layers), m_zoomLevel, m_offset.X, m_offset.Y,
                    CurrentOrientation().Rot);
            }
        }

        private void RunActions()
        {
            while (true)
            {
                Action action;
                lock (m_actions)
                {
                    if (m_actions.Count == 0)
                    {
                        m_running = false;
                        return;
                    }
                    action = m_actions.Dequeue();
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("The image viewer's rendering thread: " + e);
                }
            }
        }

        /// <summary>
        /// Makes the change under the lock, then tells the callback if the image's offset,
        /// rotation or zoom level moved.
        /// </summary>
        private void Change(Action change)
        {
            (float PosX, float PosY, float Rot, float Scale) after;
            bool changed;
            ImageOrientationChangedDelegate callback;
            lock (m_lock)
            {
                var before = CurrentOrientation();
                change();
                KeepInBounds();
                after = CurrentOrientation();
                changed = after != before;
                callback = m_imageOrientationChanged;
            }
            if (changed && callback != null)
            {
                callback(after.PosX, after.PosY, after.Rot, after.Scale);
            }
        }

        private (float PosX, float PosY, float Rot, float Scale) CurrentOrientation()
        {
            int degrees = m_rotation == Rotation.Rotation90Degrees ? 90 : m_rotation == Rotation.Rotation270Degrees ? 270 : 0;
            return ((float)m_offset.X, (float)m_offset.Y, (float)(degrees + m_angle * 180 / Math.PI), (float)m_zoomLevel);
        }

        private static double ClampZoom(double zoomLevel, double min, double max)
        {
            return Math.Max(min, Math.Min(max, zoomLevel));
        }

        private void MovePointer(Point point)
        {
            if (m_pointer == null)
            {
                return;
            }
            if (m_movingEnabled && (!m_isTurning || m_panWhenInRotation))
            {
                Point shift = ToDisplayShift(m_offset);
                shift.X += point.X - m_pointer.Value.X;
                shift.Y += point.Y - m_pointer.Value.Y;
                m_offset = FromDisplayShift(shift);
            }
            m_pointer = point;
        }

        /// <summary>
        /// Sets the zoom level, moving the image so that its point under the page's point stays there.
        /// </summary>
        private void ZoomAbout(Point point, double zoomLevel)
        {
            if (double.IsNaN(zoomLevel) || zoomLevel == m_zoomLevel)
            {
                return;
            }
            Size area = DisplayArea();
            Point shift = ToDisplayShift(m_offset);
            double ratio = zoomLevel / m_zoomLevel;
            double fromCentreX = point.X - area.Width / 2;
            double fromCentreY = point.Y - area.Height / 2;
            shift.X = fromCentreX - ratio * (fromCentreX - shift.X);
            shift.Y = fromCentreY - ratio * (fromCentreY - shift.Y);
            m_zoomLevel = zoomLevel;
            m_offset = FromDisplayShift(shift);
        }

        /// <summary>
        /// Centres the image on each axis it does not fill, and with StopAtBounds keeps its edges
        /// beyond the area's on each axis it overflows.
        /// </summary>
        private void KeepInBounds()
        {
            Size area = DisplayArea();
            Point scale = ImageScale(area);
            Point shift = ToDisplayShift(m_offset);
            shift.X = KeepAxisInBounds(shift.X, scale.X, area.Width);
            shift.Y = KeepAxisInBounds(shift.Y, scale.Y, area.Height);
            m_offset = FromDisplayShift(shift);
        }

        private double KeepAxisInBounds(double shift, double scale, double length)
        {
            if (scale <= 1)
            {
                return 0;
            }
            if (m_boundsBehaviour != BoundsBehaviour.StopAtBounds)
            {
                return shift;
            }
            double bound = length * (scale - 1) / 2;
            return Math.Max(-bound, Math.Min(bound, shift));
        }

        /// <summary>
        /// The page's area: the render resolution, turned with the view.
        /// </summary>
        private Size DisplayArea()
        {
            return m_rotation == Rotation.Rotation0Degrees
                ? m_renderResolution
                : new Size(m_renderResolution.Height, m_renderResolution.Width);
        }

        /// <summary>
        /// The image's width and height on the page, as parts of the area's: the axis the fitted
        /// image fills gets the zoom level, the other its share of it.
        /// </summary>
        private Point ImageScale(Size area)
        {
            if (m_imageWidth == 0 || area.Width <= 0 || area.Height <= 0)
            {
                return new Point(m_zoomLevel, m_zoomLevel);
            }
            double aspectRatio = (double)m_imageHeight / m_imageWidth;
            double areaAspectRatio = area.Height / area.Width;
            return aspectRatio < areaAspectRatio
                ? new Point(m_zoomLevel, aspectRatio / areaAspectRatio * m_zoomLevel)
                : new Point(areaAspectRatio / aspectRatio * m_zoomLevel, m_zoomLevel);
        }

        /// <summary>
        /// How far the offset moves the image on the page, right and down.
        /// </summary>
        private Point ToDisplayShift(Point offset)
        {
            switch (m_rotation)
            {
                case Rotation.Rotation90Degrees:
                    return new Point(Opposite(offset.Y), Opposite(offset.X));
                case Rotation.Rotation270Degrees:
                    return new Point(offset.Y, offset.X);
                default:
                    return new Point(offset.X, Opposite(offset.Y));
            }
        }

        private Point FromDisplayShift(Point shift)
        {
            switch (m_rotation)
            {
                case Rotation.Rotation90Degrees:
                    return new Point(Opposite(shift.Y), Opposite(shift.X));
                case Rotation.Rotation270Degrees:
                    return new Point(shift.Y, shift.X);
                default:
                    return new Point(shift.X, Opposite(shift.Y));
            }
        }

        /// <summary>
        /// The value with its sign turned; written as a subtraction so that 0 stays 0, not -0.
        /// </summary>
        private static double Opposite(double value)
        {
            return 0 - value;
        }

        private sealed class LayerState
        {
            public int Width { get; set; }

            public int Height { get; set; }

            public byte[] Pixels { get; set; }

            public bool IsShown { get; set; }

            public float Opacity { get; set; }
        }

        /// <summary>
        /// What the page's background grid is given to draw the viewer with.
        /// </summary>
        private sealed class ContentProvider
        {
            private readonly ImageViewerD3D m_viewer;

            public ContentProvider(ImageViewerD3D viewer)
            {
                m_viewer = viewer;
            }

            public override string ToString()
            {
                return m_viewer.ToString();
            }
        }
    }
}
