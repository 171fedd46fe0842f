using Lumia.ImageViewer.Native;
using Microsoft.Phone.Controls;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DrawingSurface = System.Windows.Controls.DrawingSurface;
using Bitmap = Lumia.Imaging.Bitmap;
using IBuffer = Windows.Storage.Streams.IBuffer;
using Point = Windows.Foundation.Point;

namespace Lumia.ImageViewer
{
    internal static class PointExtensions
    {
        public static Point ToPoint(this System.Windows.Point point)
        {
            return new Point(point.X, point.Y);
        }
    }

    public partial class ImageViewerControl : UserControl, IDisposable
    {
        public enum BoundsBehaviourFlags
        {
            DragAndOvershootBounds,
            DragOverBounds,
            StopAtBounds
        }

        /// <summary>
        /// Raised with the image position, rotation and scale reported by the renderer, and only
        /// while EnableImageOrientationChangeEvents is true.
        /// </summary>
        public delegate void ImagePropertiesChangedCallback(
            float posx,
            float posy,
            float rot,
            float scale
        );

        private bool _autosetDimension;

        private delegate void SetRotationDelegate(Rotation orientation);

        private double _maxZoomLevel;

        private ImageViewerD3D _d3DInterop = new ImageViewerD3D();

        private BoundsBehaviourFlags _boundsBehaviourFlag;

        private bool _panWhenInRotation;

        private bool _rotationEnabled;

        private bool _zoomingEnabled;

        private bool _movingEnabled;

        private double _temporaryMaxZoomLevelDelta;

        private double _temporaryMinZoomLevelDelta;

        public bool IsZoomingOnGoing { get; set; }

        /// <summary>
        ///   Maximum zoom level
        /// </summary>
        public double MaxZoomLevel
        {
            get { return _maxZoomLevel; }
            set
            {
                _maxZoomLevel = value;

                // Renderer state is changed only on the rendering thread. The field is updated at
                // once, so the getter reflects the new value before the renderer has applied it.
                _d3DInterop.BeginInvoke(() => _d3DInterop.SetMaxZoomLevel(_maxZoomLevel));
            }
        }

        public BoundsBehaviourFlags BoundsBehaviourFlag
        {
            get { return _boundsBehaviourFlag; }
            set
            {
                _boundsBehaviourFlag = value;

                // This maps the public enum to the renderer's enum. An undefined value is stored
                // but never sent.
                switch (value)
                {
                    case BoundsBehaviourFlags.DragAndOvershootBounds:
                        _d3DInterop.BeginInvoke(() =>
                        {
                            _d3DInterop.SetBoundsBehaivior(BoundsBehaviour.DragAndOvershootBounds);
                        });
                        break;
                    case BoundsBehaviourFlags.DragOverBounds:
                        _d3DInterop.BeginInvoke(() =>
                        {
                            _d3DInterop.SetBoundsBehaivior(BoundsBehaviour.DragOverBounds);
                        });
                        break;
                    case BoundsBehaviourFlags.StopAtBounds:
                        _d3DInterop.BeginInvoke(() =>
                        {
                            _d3DInterop.SetBoundsBehaivior(BoundsBehaviour.StopAtBounds);
                        });
                        break;
                }
            }
        }

        public bool PanWhenInRotation
        {
            get { return _panWhenInRotation; }
            set
            {
                _panWhenInRotation = value;

                _d3DInterop.BeginInvoke(() => _d3DInterop.SetPanWhenInRotation(value));
            }
        }

        public bool RotationEnabled
        {
            get { return _rotationEnabled; }
            set
            {
                _rotationEnabled = value;

                _d3DInterop.BeginInvoke(() => _d3DInterop.SetRotationEnabled(value));
            }
        }

        public bool ZoomingEnabled
        {
            get { return _zoomingEnabled; }
            set
            {
                _zoomingEnabled = value;

                _d3DInterop.BeginInvoke(() => _d3DInterop.SetZoomingEnabled(value));
            }
        }

        public bool MovingEnabled
        {
            get { return _movingEnabled; }
            set
            {
                _movingEnabled = value;

                _d3DInterop.BeginInvoke(() => _d3DInterop.SetMovingEnabled(value));
            }
        }

        public double ZoomLevel
        {
            // This reads straight from the renderer without queuing, unlike the setters.
            get { return _d3DInterop.GetZoomLevel(); }
        }

        public double TemporaryMaxZoomLevelDelta
        {
            get { return _temporaryMaxZoomLevelDelta; }
            set
            {
                _temporaryMaxZoomLevelDelta = value;

                _d3DInterop.BeginInvoke(() => _d3DInterop.SetTemporaryMaxZoomLevelDelta(value));
            }
        }

        public double TemporaryMinZoomLevelDelta
        {
            get { return _temporaryMinZoomLevelDelta; }
            set
            {
                _temporaryMinZoomLevelDelta = value;

                _d3DInterop.BeginInvoke(() => _d3DInterop.SetTemporaryMinZoomLevelDelta(value));
            }
        }

        /// <summary>
        /// Maps a tap in host-content pixels to a position on the image normalised to 0..1 per
        /// axis, for the current rotation. Values outside 0..1 mean the tap fell outside the image.
        /// imageSize only supplies the aspect ratio, so its units do not matter, but a zero width
        /// or height gives an infinite or NaN ratio.
        /// </summary>
        public System.Windows.Point MapToImageCoordinates(System.Windows.Point displayTapCoordinates, Windows.Foundation.Size imageSize)
        {
            var offsetX = 0.0;
            var offsetY = 0.0;

            var translationScaleX = 1.0;
            var translationScaleY = 1.0;

            var imageWidthScale = 0.0;
            var imageHeightScale = 0.0;

            var imageCoords = new System.Windows.Point();

            var offsetPos = _d3DInterop.GetOffsetPosition();
            var zoomLevel = _d3DInterop.GetZoomLevel();

            switch (_d3DInterop.GetRotation())
            {
                case Rotation.Rotation0Degrees:
                    // Screen coordinates are normalised first, so the rest of the calculation
                    // works in fractions of the render area.
                    displayTapCoordinates.X /= Application.Current.Host.Content.ActualWidth;
                    displayTapCoordinates.Y /= Application.Current.Host.Content.ActualHeight;

                    var aspectRatio = imageSize.Height / imageSize.Width;
                    var renderAspectRatio = _d3DInterop.RenderResolution.Height / _d3DInterop.RenderResolution.Width;

                    // The image is letterboxed to fit the render area. The axis with spare room is
                    // shrunk by the ratio of aspects, and the other axis fills the area. Example:
                    // a 1:1 image on a 480x800 render gives aspectRatio 1 and renderAspectRatio
                    // about 1.667, so the height scale is 0.6*zoom and the width scale is zoom.
                    if (aspectRatio < renderAspectRatio)
                    {
                        imageHeightScale = (aspectRatio / renderAspectRatio) * zoomLevel;
                        imageWidthScale = zoomLevel;
                    }
                    else
                    {
                        imageWidthScale = (renderAspectRatio / aspectRatio) * zoomLevel;
                        imageHeightScale = zoomLevel;
                    }

                    // Above 1 the image overflows the screen on this axis, so the pan offset (in
                    // render pixels) counts. Example: width 480, scale 2 and offsetPos.X 0 give
                    // offsetX = (480*1/2)/(960) = 0.25, so a centre tap (0.5) maps to 0.5*0.5+0.25
                    // = 0.5.
                    if (imageWidthScale > 1)
                    {
                        offsetX = ((_d3DInterop.RenderResolution.Width * (imageWidthScale - 1)) / 2 - offsetPos.X) / (_d3DInterop.RenderResolution.Width * imageWidthScale);
                        translationScaleX = 1 / imageWidthScale;
                        imageCoords.X = displayTapCoordinates.X * translationScaleX + offsetX;
                    }
                    else
                    {
                        // At or below 1 the image is centred with equal margins, so the margin is
                        // removed and the rest stretched. Example: scale 0.6 puts the image
                        // between 0.2 and 0.8, and a tap at 0.2 maps to 0.
                        imageCoords.X = (displayTapCoordinates.X - (1 - imageWidthScale) / 2) / imageWidthScale;
                    }

                    if (imageHeightScale > 1)
                    {
                        // The sign of offsetPos.Y is the opposite of offsetPos.X, so a positive
                        // renderer Y offset moves the visible window toward larger image Y.
                        offsetY = ((_d3DInterop.RenderResolution.Height * (imageHeightScale - 1)) / 2 + offsetPos.Y) / (_d3DInterop.RenderResolution.Height * imageHeightScale);
                        translationScaleY = 1 / imageHeightScale;
                        imageCoords.Y = displayTapCoordinates.Y * translationScaleY + offsetY;
                    }
                    else
                    {
                        imageCoords.Y = (displayTapCoordinates.Y - (1 - imageHeightScale) / 2) / imageHeightScale;
                    }

                    break;
                // In landscape the screen axes swap. Tap X is divided by the content height and Y
                // by the width, the aspect ratio is inverted, and the offset axes swap (display X
                // uses offsetPos.Y).
                case Rotation.Rotation90Degrees:
                    displayTapCoordinates.X /= Application.Current.Host.Content.ActualHeight;
                    displayTapCoordinates.Y /= Application.Current.Host.Content.ActualWidth;

                    var aspectRatio2 = imageSize.Width / imageSize.Height;
                    var renderAspectRatio2 = _d3DInterop.RenderResolution.Height / _d3DInterop.RenderResolution.Width;

                    if (aspectRatio2 < renderAspectRatio2)
                    {
                        imageWidthScale = (aspectRatio2 / renderAspectRatio2) * zoomLevel;
                        imageHeightScale = zoomLevel;
                    }
                    else
                    {
                        imageHeightScale = (renderAspectRatio2 / aspectRatio2) * zoomLevel;
                        imageWidthScale = zoomLevel;
                    }

                    if (imageWidthScale > 1)
                    {
                        offsetX = ((_d3DInterop.RenderResolution.Height * (imageWidthScale - 1)) / 2 + offsetPos.Y) / (_d3DInterop.RenderResolution.Height * imageWidthScale);
                        translationScaleX = 1 / imageWidthScale;
                        imageCoords.X = displayTapCoordinates.X * translationScaleX + offsetX;
                    }
                    else
                    {
                        imageCoords.X = (displayTapCoordinates.X - (1 - imageWidthScale) / 2) / imageWidthScale;
                    }

                    if (imageHeightScale > 1)
                    {
                        offsetY = ((_d3DInterop.RenderResolution.Width * (imageHeightScale - 1)) / 2 + offsetPos.X) / (_d3DInterop.RenderResolution.Width * imageHeightScale);
                        translationScaleY = 1 / imageHeightScale;
                        imageCoords.Y = displayTapCoordinates.Y * translationScaleY + offsetY;
                    }
                    else
                    {
                        imageCoords.Y = (displayTapCoordinates.Y - (1 - imageHeightScale) / 2) / imageHeightScale;
                    }

                    break;
                case Rotation.Rotation270Degrees:
                    // Only the 270 degree case shifts tap X by the difference between the content
                    // height and this control's width, so taps line up when the control is
                    // narrower than the rotated screen.
                    var windowsHeightDifference = Application.Current.Host.Content.ActualHeight - ActualWidth;

                    displayTapCoordinates.X = (displayTapCoordinates.X + windowsHeightDifference) / Application.Current.Host.Content.ActualHeight;
                    displayTapCoordinates.Y /= Application.Current.Host.Content.ActualWidth;

                    var aspectRatio3 = imageSize.Width / imageSize.Height;
                    var renderAspectRatio3 = _d3DInterop.RenderResolution.Height / _d3DInterop.RenderResolution.Width;

                    if (aspectRatio3 < renderAspectRatio3)
                    {
                        imageWidthScale = (aspectRatio3 / renderAspectRatio3) * zoomLevel;
                        imageHeightScale = zoomLevel;
                    }
                    else
                    {
                        imageHeightScale = (renderAspectRatio3 / aspectRatio3) * zoomLevel;
                        imageWidthScale = zoomLevel;
                    }

                    if (imageWidthScale > 1)
                    {
                        // The offsets carry the opposite signs to the 90 degree case, because the
                        // rotation direction is reversed.
                        offsetX = ((_d3DInterop.RenderResolution.Height * (imageWidthScale - 1)) / 2 - offsetPos.Y) / (_d3DInterop.RenderResolution.Height * imageWidthScale);
                        translationScaleX = 1 / imageWidthScale;
                        imageCoords.X = displayTapCoordinates.X * translationScaleX + offsetX;
                    }
                    else
                    {
                        imageCoords.X = (displayTapCoordinates.X - (1 - imageWidthScale) / 2) / imageWidthScale;
                    }

                    if (imageHeightScale > 1)
                    {
                        offsetY = ((_d3DInterop.RenderResolution.Width * (imageHeightScale - 1)) / 2 - offsetPos.X) / (_d3DInterop.RenderResolution.Width * imageHeightScale);
                        translationScaleY = 1 / imageHeightScale;
                        imageCoords.Y = displayTapCoordinates.Y * translationScaleY + offsetY;
                    }
                    else
                    {
                        imageCoords.Y = (displayTapCoordinates.Y - (1 - imageHeightScale) / 2) / imageHeightScale;
                    }

                    break;
                default:
                    // Only 0, 90 and 270 degree rotations are mapped; any other value reported by
                    // the renderer throws.
                    throw new NotSupportedException("Not supported orientation");
            }

            return imageCoords;
        }

        public bool EnableDoubleTapToZoom { get; set; }

        private bool _enableImageOrientationChangeEvents;

        public bool EnableImageOrientationChangeEvents
        {
            get
            {
                return _enableImageOrientationChangeEvents;
            }
            set
            {
                _enableImageOrientationChangeEvents = value;

                if (_enableImageOrientationChangeEvents)
                {
                    _d3DInterop.BeginInvoke(() =>
                    {
                        // The renderer calls back into ImageOrientationChanged, which raises
                        // ImagePropertiesChanged. Passing null stops those notifications.
                        _d3DInterop.SetImageOrientationChangedDelegate(ImageOrientationChanged);
                    });
                }
                else
                {
                    _d3DInterop.BeginInvoke(() =>
                    {
                        _d3DInterop.SetImageOrientationChangedDelegate(null);
                    });
                }
            }
        }

        /// <summary>
        /// This must be set before InitRendering or DeInitRendering is called.
        /// </summary>
        public DrawingSurfaceBackgroundGrid Grid { private get; set; }

        private System.Windows.Point _previousTouchFingerOnePoint = new System.Windows.Point(-1, -1);
        private System.Windows.Point _previousTouchFingerTwoPoint = new System.Windows.Point(-1, -1);

        private GeneralTransform localToGlobalTransform;

        public ImageViewerControl()
        {
            InitializeComponent();

            var hostContent = Application.Current.Host.Content;

            // The native resolution is in physical pixels: logical size times ScaleFactor/100,
            // rounded to the nearest integer. Example: 480 logical at ScaleFactor 150 gives 720.
            _d3DInterop.NativeResolution = new Windows.Foundation.Size(
                (float)Math.Floor((hostContent.ActualWidth * hostContent.ScaleFactor / 100.0) + 0.5),
                (float)Math.Floor((hostContent.ActualHeight * hostContent.ScaleFactor / 100.0) + 0.5));

            // The render resolution stays in logical units, matching the pointer coordinates
            // passed to the renderer.
            _d3DInterop.RenderResolution = new Windows.Foundation.Size(hostContent.ActualWidth, hostContent.ActualHeight);

            // This goes through the setter so the default is also queued to the renderer, not only
            // stored.
            MaxZoomLevel = 4.0;
        }

        public void InitRendering()
        {
            // Installs the renderer as the full-screen background content provider, so drawing
            // starts only after this call.
            Grid.SetBackgroundContentProvider(_d3DInterop.CreateFullscreenContentProvider());
        }

        public void DeInitRendering()
        {
            Grid.SetBackgroundContentProvider(null);
        }

        public void SetImageNow(int width, int height, IBuffer buffer)
        {
            SetImageNow(width, height, buffer, Layer.DefaultLayer);
        }

        public void SetImageNow(int width, int height, IBuffer buffer, Layer layer)
        {
            // Unlike the property setters, this calls the renderer directly on the calling thread.
            _d3DInterop.SetImageNow(width, height, buffer, layer);
        }

        public void SetBitmapNow(Bitmap bitmap)
        {
            SetBitmapNow(bitmap, Layer.DefaultLayer);
        }

        /// <summary>
        /// Uploads the bitmap's pixels as the layer's image, as SetImageNow does.
        /// </summary>
        public void SetBitmapNow(Bitmap bitmap, Layer layer)
        {
            SetImageNow((int)bitmap.Dimensions.Width, (int)bitmap.Dimensions.Height, bitmap.Buffers[0].Buffer, layer);
        }

        public void SetScreenDimension(int width, int height)
        {
            // An explicit size turns off automatic sizing for good; nothing in this class sets
            // _autosetDimension back to true.
            _autosetDimension = false;
            _d3DInterop.SetScreenDimensions(width, height);
        }

        public void ZoomAt(System.Windows.Point point, double zoomLevel)
        {
            _d3DInterop.ZoomAt(new Point(point.X, point.Y), zoomLevel);
        }

        public void ResetZoom()
        {
            _d3DInterop.ResetZoomLevel();
        }

        private void OnLayoutUpdated(object sender, EventArgs eventArgs)
        {
            if (_autosetDimension)
            {
                SetScreenDimension((int)ActualWidth, (int)ActualHeight);
            }

            // The transform is refreshed only when the control has a real size. The manipulation
            // handlers use it and fail if no layout pass has set it yet.
            if (IsControlValid())
            {
                localToGlobalTransform = TransformToVisual(Application.Current.RootVisual);
            }
        }

        private bool IsControlValid()
        {
            return ActualWidth > 0 && ActualHeight > 0;
        }

        private void ImageOrientationChanged(float posx, float posy, float rot, float scale)
        {
            if (ImagePropertiesChanged != null)
            {
                ImagePropertiesChanged(posx, posy, rot, scale);
            }
        }

        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passing null to GetPosition gives coordinates relative to the whole application,
            // which is the space the renderer expects. The manipulation handlers convert through
            // localToGlobalTransform to match.
            var mousePoint = e.GetPosition(null);
            _d3DInterop.OnPointerPressed(mousePoint.ToPoint());
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var mousePoint = e.GetPosition(null);
            _d3DInterop.OnPointerReleased(mousePoint.ToPoint());
        }

        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            var mousePoint = e.GetPosition(null);
            _d3DInterop.OnPointerMoved(mousePoint.ToPoint());
        }

        private void Mani_Started(object sender, ManipulationStartedEventArgs e)
        {
            var controlCoordinatesPos = e.ManipulationOrigin;
            var globalCoordinatesPos = localToGlobalTransform.Transform(controlCoordinatesPos);
            _d3DInterop.OnManipulationStarted(globalCoordinatesPos.ToPoint());
        }

        private void Mani_Completed(object sender, ManipulationCompletedEventArgs e)
        {
            _previousTouchFingerOnePoint.X = -1;
            _previousTouchFingerTwoPoint.Y = -1;

            var controlCoordinatesPos = e.ManipulationOrigin;
            var globalCoordinatesPos = localToGlobalTransform.Transform(controlCoordinatesPos);

            _d3DInterop.OnManipulationFinished(globalCoordinatesPos.ToPoint());

            IsZoomingOnGoing = false;
        }

        private void DrawingSurface_DoubleTap_1(object sender, GestureEventArgs e)
        {
            if (EnableDoubleTapToZoom)
            {
                // A double tap toggles the zoom. At or below 1x it zooms to 2x about the tap;
                // otherwise it resets the zoom.
                if (_d3DInterop.GetZoomLevel() <= 1.0)
                {
                    var tapPos = e.GetPosition(null);
                    _d3DInterop.ZoomAt(tapPos.ToPoint(), 2);
                }
                else
                {
                    _d3DInterop.ResetZoomLevel();
                }
            }
        }

        private void Mani_Delta(object sender, ManipulationDeltaEventArgs e)
        {
            var pinch = e.PinchManipulation;

            if (pinch != null)
            {
                IsZoomingOnGoing = true;

                var origo = e.ManipulationOrigin;

                var fingerOnePoint = pinch.Current.PrimaryContact;
                var fingerTwoPoint = pinch.Current.SecondaryContact;

                // A value of -1 marks "no previous pinch sample". The completion handler sets it
                // back so the next gesture starts fresh.
                if (_previousTouchFingerOnePoint.X != -1)
                {
                    var angle = AngleBetweenTwoLines(
                        _previousTouchFingerOnePoint, _previousTouchFingerTwoPoint,
                        fingerOnePoint, fingerTwoPoint
                        );

                    var transformedOrigo = localToGlobalTransform.Transform(origo);
                    _d3DInterop.OnManipulationDelta(transformedOrigo.ToPoint(), pinch.DeltaScale, angle);
                }

                // This must run after the check above. On the first pinch delta it records the
                // finger positions, so the renderer is first updated only from the second delta,
                // once an angle can be measured.
                CalculateRotationAngle(pinch);
            }
        }

        public IImageViewer AsImageViewer()
        {
            return _d3DInterop;
        }

        /// <summary>
        /// The result is in radians. Both angles pass their arguments to Atan2 in the order
        /// (y, x).
        /// </summary>
        private static double AngleBetweenTwoLines(System.Windows.Point firstLineStart, System.Windows.Point firstLineEnd,
            System.Windows.Point secondLineStart, System.Windows.Point secondLineEnd)
        {
            var vector1X = firstLineEnd.X - firstLineStart.X;
            var vector1Y = firstLineEnd.Y - firstLineStart.Y;

            var vector2X = secondLineEnd.X - secondLineStart.X;
            var vector2Y = secondLineEnd.Y - secondLineStart.Y;

            var vector1Angle = Math.Atan2(vector1Y, vector1X);
            var vector2Angle = Math.Atan2(vector2Y, vector2X);

            return vector2Angle - vector1Angle;
        }

        private double CalculateRotationAngle(PinchManipulation pinchManipulation)
        {
            var fingerOnePoint = pinchManipulation.Current.PrimaryContact;
            var fingerTwoPoint = pinchManipulation.Current.SecondaryContact;
            var angle = 0.0;
            if (_previousTouchFingerOnePoint.X != -1)
            {
                angle = AngleBetweenTwoLines(
                    _previousTouchFingerOnePoint, _previousTouchFingerTwoPoint,
                    fingerOnePoint, fingerTwoPoint
                    );
            }

            _previousTouchFingerOnePoint = fingerOnePoint;
            _previousTouchFingerTwoPoint = fingerTwoPoint;

            return angle;
        }

        /// <summary>
        /// The change is queued to the rendering thread and the renderer's SetRotation is used.
        /// SetOrientationNow uses SetRotationNow instead.
        /// </summary>
        public void SetOrientation(PageOrientation orientation)
        {
            _d3DInterop.BeginInvoke(() =>
            {
                DoSetRotation(SetRotationWithAnimation, orientation);
            });
        }

        public void SetOrientationNow(PageOrientation orientation)
        {
            _d3DInterop.BeginInvoke(() =>
            {
                DoSetRotation(SetRotationNow, orientation);
            });
        }

        /// <summary>
        ///   Executes the given delegate asynchronously in the rendering thread
        /// </summary>
        public void BeginInvoke(Action callback)
        {
            _d3DInterop.BeginInvoke(() =>
            {
                callback();
            });
        }

        /// <summary>
        ///   Executes the given delegate asynchronously in the rendering thread and pass this object as a parameter
        /// </summary>
        public void BeginInvoke(Action<ImageViewerControl> callback)
        {
            _d3DInterop.BeginInvoke(() =>
            {
                callback(this);
            });
        }

        /// <summary>
        ///   Executes the given delegate in the rendering thread and returns a task that completes when it has run
        /// </summary>
        public Task DoInRenderingThreadAsync(Action<ImageViewerControl> callback)
        {
            return DoInRenderingThreadAsync(() =>
            {
                callback(this);
            });
        }

        /// <summary>
        /// This completes once the callback has run on the rendering thread. Because SetResult sits
        /// in finally, the task also completes when the callback throws; the exception is not
        /// passed to the awaiting caller.
        /// </summary>
        private async Task DoInRenderingThreadAsync(Action callback)
        {
            var tcs = new TaskCompletionSource<bool>();
            _d3DInterop.BeginInvoke(() =>
            {
                try
                {
                    callback();
                }
                finally
                {
                    tcs.SetResult(true);
                }
            });

            await tcs.Task;
        }

        private void DoSetRotation(SetRotationDelegate orientationSetter, PageOrientation orientation)
        {
            // The page orientation is mapped to a renderer rotation. Plain Landscape counts as
            // LandscapeLeft and plain Portrait as PortraitUp. Any other value throws on the
            // rendering thread.
            switch (orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    orientationSetter(Rotation.Rotation90Degrees);
                    break;
                case PageOrientation.LandscapeRight:
                    orientationSetter(Rotation.Rotation270Degrees);
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                    orientationSetter(Rotation.Rotation0Degrees);
                    break;
                default:
                    throw new Exception("Don't know how to handle orientation " + orientation);
            }
        }

        private void SetRotationWithAnimation(Rotation rotation)
        {
            _d3DInterop.SetRotation(rotation);
        }

        private void SetRotationNow(Rotation rotation)
        {
            _d3DInterop.SetRotationNow(rotation);
        }

        public void ShowNow(Layer layer)
        {
            _d3DInterop.Show(layer);
        }

        public void ClearNow(Layer layer)
        {
            _d3DInterop.Clear(layer);
        }

        public void HideNow(Layer layer)
        {
            _d3DInterop.Hide(layer);
        }

        public void SetOpacity(Layer layer, float opacity)
        {
            _d3DInterop.SetOpacity(layer, opacity);
        }

        public event ImagePropertiesChangedCallback ImagePropertiesChanged;

        public void Dispose()
        {
            // Dropping the renderer reference means any later call to a member that uses it
            // throws.
            _d3DInterop = null;
        }
    }
}
