using Lumia.CameraApp.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Sensors;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;

namespace Lumia.CameraApp.Controls
{
    public sealed partial class CurvedSlider : UserControl
    {
        /// <summary>
        /// newIndex is a whole number outside the continuous range and may be fractional inside it.
        /// </summary>
        public class IndexChangedEventArgs : EventArgs
        {
            public IndexChangedEventArgs(Double _newIndex)
            {
                newIndex = _newIndex;
            }
            public Double newIndex { get; private set; }
        }

        public enum TaggingScheme
        {
            All,
            Quarters,
            FirstLast
        }

        // Distance from thumb to visible edge of screen. This will MAX the chunk of arc that can be covered by the finger.
        private const double ThumbMarginToVisibleEdge = 5;

        private const double OuterRingSnap = 70;
        private const double InnerRingSnap = 40;
        private const double RCCoefficient = 0.3;
        private const double TagGridWidth = 60.0f;
        private const double TagGridHeight = 20.0f;
        private const double TagFontSize = 10;
        private const double DimmingFactor = 0.4;

        private const double RING_WIDTH = 100;

        // Touch related events.
        public event EventHandler Touched;
        public event EventHandler Released;
        public event EventHandler<IndexChangedEventArgs> IndexChanged;

        private double viewfinderImageHeight = 480;
        private Boolean continuousRangeEnabled = false;
        private int continuousRangeStartIndex = 0;
        private int continuousRangeEndIndex = 0;
        private TaggingScheme taggingScheme = TaggingScheme.Quarters;
        private List<double> QuarterRelativePos = new List<double>() { 0.0, 0.25, 0.75, 1.0 };

        private double radius = RING_WIDTH;
        private double maxThumbAngle = 1.0;  // Defines how far the Thumb can travel along the ring, in both directions from the centered position
        private double edgeAngle = 90; // Defines the visible edge of the ring.

        // Touch tracking
        private bool down = false;
        private bool touchActionOn = false;
        private Point touchPoint;
        private double touchPointFingerAngle;

        private List<UILabelData> labels = new List<UILabelData>();
        private double index = 0.0f;         // Determines the selected index
        private double touchPointIndex = 0.0f; // Which index was selected when starting the touch action.

        private double targetOffset = 0;
        private double currentOffset = 0;

        // True if this control should accept inputs.
        private Boolean enabled = true;

        private Windows.Devices.Sensors.SimpleOrientation currentOrientation = SimpleOrientation.Rotated90DegreesCounterclockwise;

        /// <summary>
        /// Initializes a new instance of the <see cref="CurvedSlider"/> class.
        /// </summary>
        public CurvedSlider()
        {
            this.InitializeComponent();
        }

        public void SetOrientation(SimpleOrientation orientation, Boolean animated = true)
        {
            this.StoryBoardOrientation.Pause();
            // Animates from the angle of the current orientation to the target, then records the
            // new orientation for the next call.
            var startingAngle = OrientationUtils.GetAngleFromOrientation(this.currentOrientation);
            var target = OrientationUtils.GetTargetAngle(this.currentOrientation, orientation);

            if (animated)
            {
                this.StoryBoardOrientation.Pause();
                DAOrientation0.From = startingAngle;
                DAOrientation0.To = target;
                DAOrientation1.From = startingAngle;
                DAOrientation1.To = target;
                this.StoryBoardOrientation.Begin();
            }
            else
            {
                // Without animation the storyboard is stopped, so its held value does not override
                // the angles set directly.
                this.StoryBoardOrientation.Stop();
                this.SliderLabelOrientationTransform.Angle = target;
                this.SliderThumbOrientationTransform.Angle = target;
            }

            this.currentOrientation = orientation;
        }

        /// <summary>
        /// Sets the labels.
        /// </summary>
        /// <param name="labels">The labels.</param>
        /// <param name="labelingScheme">The labeling scheme. Defines how label should be tagged in the ringbar ticks.</param>
        public void SetLabels(List<UILabelData> labels, TaggingScheme labelingScheme = TaggingScheme.Quarters)
        {
            taggingScheme = labelingScheme;
            // The index resets to 0, but the ring tags are not rebuilt until ConfigureRing runs.
            this.labels = labels;
            this.SetIndex(0.0f);
        }

        /// <summary>
        /// Sets the label.
        /// </summary>
        /// <param name="label">The label.</param>
        /// <param name="index">The index.</param>
        public void SetLabel(UILabelData label, int index)
        {
            // Out-of-range indices are ignored, and the thumb and label refresh only while the
            // control is visible.
            if (index >= this.labels.Count())
            {
                return;
            }

            this.labels[index] = label;

            if (this.Visibility == Visibility.Visible)
            {
                this.SetThumbAndLabel();
            }

        }

        /// <summary>
        /// Enables and disables this control.
        /// </summary>
        /// <param name="enabled">If true, this control accepts touch inputs.</param>
        public void SetState(Boolean enabled)
        {
            // Disabled state dims the thumb, accent and tags to DimmingFactor and blocks input on
            // both the ring and the thumb.
            this.enabled = enabled;

            if (enabled)
            {
                this.SliderThumbIcon.Opacity = 1.0f;
                this.RingAccent.Opacity = 0.7;
                this.LabelCanvas.Opacity = 1.0f;
                this.RingGrabber.IsHitTestVisible = true;
                this.HandleGrabber.IsHitTestVisible = true;
            }
            else
            {
                this.SliderThumbIcon.Opacity = DimmingFactor;
                this.RingAccent.Opacity = DimmingFactor;
                this.LabelCanvas.Opacity = DimmingFactor;
                this.RingGrabber.IsHitTestVisible = false;
                this.HandleGrabber.IsHitTestVisible = false;
            }
        }

        /// <summary>
        /// Enables the continuous range in the UI.
        /// The range can be any real number between startLabel and endLabel.
        /// Should be used when emulating stepless UI behavior (zoom, focus, etc.).
        /// startLabel and endLabel must differ from the actual application labels.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the range is enabled, <c>false</c> if not.
        /// </value>
        /// <see cref="SetIndex(double)"/>
        public void EnableContinuousRange(Boolean continuousRangeEnabled, int startLabel, int endLabel)
        {
            this.continuousRangeEnabled = continuousRangeEnabled;
            // Ends are clamped against the labels set at the time of the call, so call this after
            // SetLabels.
            this.continuousRangeStartIndex = ClampIndexToValidRange(startLabel);
            this.continuousRangeEndIndex = ClampIndexToValidRange(endLabel);
        }

        /// <summary>
        /// Sets the icons and labels shown after the control.
        /// </summary>
        /// <param name="i">Index execution point integer.</param>
        public void SetIndex(int i)
        {
            this.SetIndex((double)i);
        }

        /// <summary>
        /// Sets the icons and labels shown after the control.
        /// </summary>
        /// <param name="i">Continuous index execution point.</param>
        /// <see cref="EnableContinuousRange(bool, int, int)"/>
        public void SetIndex(double i)
        {
            // We are in continuous range mode, so don't round the index.
            this.index = i;

            // The index is rounded only outside the continuous range, then always clamped to
            // 0..Count-1.
            if (!FallsOnContinuousRange(this.index))
            {
                this.index = Math.Round(this.index);
            }

            this.index = ClampIndexToValidRange(this.index);

            if (this.Visibility == Visibility.Visible)
            {
                this.SetThumbAndLabel();
            }
        }

        /// <summary>
        /// This will resize the canvas for this control.
        /// </summary>
        public void ResizeContent()
        {
            this.CanvasTransform.ScaleX = 0.8;
            this.CanvasTransform.ScaleY = 0.8;
            // The canvas is scaled by 0.8, so the 16:9 viewfinder height is divided by 0.8 to
            // express it in canvas units. Example: ViewWidth 800 gives 450 / 0.8 = 562.5.
            viewfinderImageHeight = (Screen.ViewWidth / (16.0 / 9.0)) / (0.8);

            if (this.Visibility == Visibility.Visible)
            {
                this.ConfigureRing();
                this.SetThumbAndLabel();
            }
        }


        /// <summary>
        /// Gets the label of the current index.
        /// </summary>
        /// <returns></returns>
        public UILabelData GetLabel()
        {
            // Rounds a fractional index to the nearest label. Needs at least one label.
            return this.labels[(int)Math.Round(index)];
        }

        /// <summary>
        /// Brings in the control with an animation.
        /// </summary>
        public void BringIn(Boolean animated = true)
        {
            // Geometry and labels are laid out before the control becomes visible, so the first
            // animated frame is correct.
            this.ConfigureRing();
            this.SetThumbAndLabel();
            this.Visibility = Visibility.Visible;
            this.IsHitTestVisible = true;
            // Every storyboard is paused first so an unfinished show or hide cannot fight the new
            // one over Rotation and Opacity.
            this.StoryBoardBringIn.Pause();
            this.StoryBoardBringOut.Pause();
            this.StoryBoardAlphaIn.Pause();
            this.StoryBoardAlphaOut.Pause();
            this.StoryBoardBringIn.Begin();

            if (!animated)
            {
                // Jumps to the final frame, giving an immediate show with the same end state as
                // the animation.
                this.StoryBoardBringIn.SkipToFill();
            }
        }
        /// <summary>
        /// Brings out the control.
        /// </summary>
        public void BringOut()
        {
            this.IsHitTestVisible = false;
            this.StoryBoardBringIn.Pause();
            this.StoryBoardBringOut.Pause();
            this.StoryBoardAlphaIn.Pause();
            this.StoryBoardAlphaOut.Pause();
            this.StoryBoardBringOut.Begin();
        }
        /// <summary>
        /// Hide the control without animation
        /// </summary>
        public void Hide()
        {
            this.IsHitTestVisible = false;
            this.StoryBoardBringIn.Pause();
            this.StoryBoardBringOut.Pause();
            this.StoryBoardAlphaIn.Pause();
            this.StoryBoardAlphaOut.Pause();
            // Collapses right away. BringOut and AlphaOut only animate opacity and leave
            // Visibility unchanged.
            this.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Alpha in the control.
        /// </summary>
        public void AlphaIn()
        {
            this.Visibility = Visibility.Visible;
            this.StoryBoardBringIn.Pause();
            this.StoryBoardBringOut.Pause();
            this.StoryBoardAlphaIn.Pause();
            this.StoryBoardAlphaOut.Pause();
            this.StoryBoardAlphaIn.Begin();
        }

        /// <summary>
        /// Alpha out the control.
        /// </summary>
        public void AlphaOut()
        {
            // Forces the bring-in rotation to its end first, so fading out never leaves the ring
            // half rotated.
            this.StoryBoardBringIn.SkipToFill();
            this.StoryBoardBringIn.Pause();
            this.StoryBoardBringOut.Pause();
            this.StoryBoardAlphaIn.Pause();
            this.StoryBoardAlphaOut.Pause();
            this.StoryBoardAlphaOut.Begin();
        }

        private void OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Only presses in contact start a drag. Marking the press handled keeps it from
            // reaching elements underneath.
            if (e.Pointer.IsInContact)
            {
                e.Handled = true;
                this.touchActionOn = true;
                (sender as UIElement).CapturePointer(e.Pointer);
                this.OnInternalManipulationStarted(sender, e.GetCurrentPoint(this.LayoutRoot).Position);
            }
        }

        private void OnPointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if (this.touchActionOn)
            {
                this.OnInternalManipulationDelta(sender, e.GetCurrentPoint(this.LayoutRoot).Position);
            }
        }

        private void OnPointerReleased(object sender, PointerRoutedEventArgs e)
        {
            // Release, cancel and capture loss all end here. The flag makes sure completion runs
            // once per touch.
            if (this.touchActionOn)
            {
                this.touchActionOn = false;
                (sender as UIElement).ReleasePointerCaptures();
                this.OnInternalManipulationCompleted(sender);
            }
        }

        private void OnInternalManipulationStarted(object sender, Point startPoint)
        {
            this.down = true;

            this.SetThumbIcon();

            if (Touched != null)
            {
                Touched(this, new EventArgs());
            }

            this.touchPoint = startPoint;


            this.touchPointFingerAngle = this.TouchToAngle(this.touchPoint.X, this.touchPoint.Y);
            // A press on the ring jumps the index to the touched spot. A press on the thumb
            // (HandleGrabber) keeps the current index, so the drag continues from where the thumb
            // already is.
            if (sender as UIElement == this.RingGrabber)
            {
                var oldIndex = this.index;
                // Maps the touched angle linearly onto the index range: -maxThumbAngle gives 0 and
                // +maxThumbAngle gives Count-1. Example: maxThumbAngle 1.0 rad and 5 labels, so
                // angle 0 gives (1/2)·4 = 2, the middle label.
                this.index = ((this.touchPointFingerAngle + this.maxThumbAngle) / (2 * this.maxThumbAngle)) * (this.labels.Count() - 1);

                if (!FallsOnContinuousRange(this.index))
                {
                    this.index = Math.Round(this.index);
                }

                this.index = ClampIndexToValidRange(this.index);

                if (this.index != oldIndex)
                {
                    this.SetThumbAndLabel();
                    if (IndexChanged != null)
                    {
                        IndexChanged(this, new IndexChangedEventArgs(this.index));
                    }
                }
            }
            // Stored after any jump so later moves are applied relative to the index at
            // touch-down, not to an absolute angle.
            touchPointIndex = this.index;
        }

        private void OnInternalManipulationDelta(object sender, Point newPoint)
        {
            var oldIndex = this.index;

            var newAngle = TouchToAngle(newPoint.X, newPoint.Y);


            var deltaAngle = -(touchPointFingerAngle - newAngle);
            // One index step spans 2·maxThumbAngle/(Count-1) radians. Example: maxThumbAngle 1.0
            // and 5 labels gives 0.5 rad per step, so a 0.25 rad drag adds 0.5 to the index.
            var deltaIndex = deltaAngle / ((2 * this.maxThumbAngle) / (this.labels.Count() - 1));

            this.index = touchPointIndex + deltaIndex;

            this.index = ClampIndexToValidRange(this.index);


            this.SetThumbAndLabel();

            // We don't round the index in continuous mode.
            if (FallsOnContinuousRange(this.index))
            {
                if (IndexChanged != null)
                {
                    IndexChanged(this, new IndexChangedEventArgs(this.index));
                }
            }
            else
            {
                if (Math.Round(this.index) != Math.Round(oldIndex))
                {
                    if (IndexChanged != null)
                    {
                        IndexChanged(this, new IndexChangedEventArgs(Math.Round(this.index)));
                    }
                }
            }

            // Keep track of how far to the side we have moved, so we can do the rubber sheet effect.
            this.targetOffset = newPoint.X - touchPoint.X;

            // Sideways drags under OuterRingSnap (70) do not move the ring. Larger offsets are
            // capped relative to the radius.
            if (targetOffset < OuterRingSnap)
            {
                targetOffset = 0;
            }
            if (targetOffset > radius - 300)
            {
                targetOffset = (radius - 300);
            }
            // Clamp the targetOffset to Zero so it won't move when the ring is the same as the viewfinder.
            if (radius < 300 || edgeAngle == 90)
            {
                targetOffset = 0;
            }

            // A first-order low-pass toward targetOffset, so the ring lags the finger. Example:
            // from 0 with a target of 100, successive moves give 30, then 51, then about 66.
            currentOffset = ((0.7 * currentOffset) + (RCCoefficient * targetOffset));
            CanvasTransformInner.TranslateX = currentOffset;

        }

        private void OnInternalManipulationCompleted(object sender)
        {
            this.RingGrabber.IsHitTestVisible = true;
            this.SliderThumb.IsHitTestVisible = true;

            // Reset manipulation based ring transformations
            currentOffset = 0;
            CanvasTransformInner.TranslateX = currentOffset;

            this.down = false;

            // On release the index snaps to the nearest label unless it lies in the continuous
            // range.
            if (!FallsOnContinuousRange(this.index))
            {
                this.index = Math.Round(this.index);
            }

            this.SetThumbAndLabel();
            this.SetThumbIcon();

            if (Released != null)
            {
                Released(this, new EventArgs());
            }
        }

        private double TouchToAngle(double x, double y)
        {
            return Math.Atan2(-y, currentOffset - x);
        }

        private double ClampIndexToValidRange(double a)
        {
            // With an empty list Count-1 is -1, so any value clamps to 0.
            if (a > (this.labels.Count() - 1))
            {
                a = (this.labels.Count() - 1);
            }
            if (a < 0)
            {
                a = 0;
            }
            return a;
        }

        private int ClampIndexToValidRange(int a)
        {
            if (a > (this.labels.Count() - 1))
            {
                a = (this.labels.Count() - 1);
            }
            if (a < 0)
            {
                a = 0;
            }
            return a;
        }

        private Boolean FallsOnContinuousRange(double a)
        {
            // The double overload includes the end index. The int overload below excludes it.
            return this.continuousRangeEnabled && a >= this.continuousRangeStartIndex && a <= this.continuousRangeEndIndex;
        }

        private Boolean FallsOnContinuousRange(int a)
        {
            return this.continuousRangeEnabled && a >= this.continuousRangeStartIndex && a < this.continuousRangeEndIndex;
        }

        private void SetThumbAndLabel()
        {
            if (this.labels.Count() == 0)
            {
                return;
            }

            var intPart = Math.Truncate(this.index);
            var fractionalPart = this.index - intPart;

            // Pow2 based easing
            double easedFractionalPart;

            // A quadratic ease-in/ease-out of the fraction between two labels. Examples: 0.25
            // gives 0.125, 0.5 gives 0.5, and 0.75 gives 0.875. The label crossfade speeds up in
            // the middle and settles at each end.
            if (fractionalPart <= 0.5)
            {
                easedFractionalPart = (0.5 * Math.Pow(2 * fractionalPart, 2));
            }
            else
            {
                easedFractionalPart = (1 - (0.5 * Math.Pow(2 * (1 - fractionalPart), 2)));
            }


            var loc = 0.0;
            // With two or fewer labels loc stays 0, so the thumb always sits at the centre of the
            // arc.
            if (this.labels.Count() > 2)
            {
                // Maps index 0..Count-1 to -maxThumbAngle..+maxThumbAngle. Example: index 2 of 5
                // labels gives (4/4 - 1)·max = 0, the centre.
                loc = ((((2 * (intPart + fractionalPart)) / (this.labels.Count() - 1)) - 1) * this.maxThumbAngle);
            }

            // The thumb is centred on the inner edge of the ring, at radius - RING_WIDTH from the
            // origin. At loc 0 it lies straight left of the centre.
            Canvas.SetLeft(SliderThumb, -((radius - RING_WIDTH)) * Math.Cos(loc) - 0.5 * SliderThumb.Width);
            Canvas.SetTop(SliderThumb, -((radius - RING_WIDTH)) * Math.Sin(loc) - 0.5 * SliderThumb.Height);

            double opacity;

            // In the continuous range only the nearest label is shown, with no crossfade.
            if (FallsOnContinuousRange(this.index))
            {
                var rounded = (int)Math.Round(this.index);

                SliderLabel0.Visibility = Visibility.Visible;
                SliderLabel0Transform.Y = 0;
                SliderLabel0.Opacity = 1.0f;

                // A label is drawn dimmed if the whole control is disabled or the label itself is
                // marked dimmed.
                opacity = (!this.enabled || this.labels[rounded].dimmed) ? DimmingFactor : 1;

                if (this.labels[rounded].icon != null)
                {
                    this.SliderImageLabel0.Source = this.labels[rounded].icon;
                    this.SliderImageLabel0.Opacity = opacity;
                    this.SliderImageLabel0.Visibility = Visibility.Visible;
                    this.SliderTextLabel0.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ((TextBlock)this.SliderTextLabel0).Text = this.labels[rounded].text;
                    this.SliderTextLabel0.Opacity = opacity;
                    ((TextBlock)this.SliderTextLabel0).Visibility = Visibility.Visible;
                    this.SliderImageLabel0.Visibility = Visibility.Collapsed;
                }

                this.SliderLabel1.Visibility = Visibility.Collapsed;
            }
            else if (easedFractionalPart == 0.0)
            {
                SliderLabel0.Visibility = Visibility.Visible;
                SliderLabel0Transform.Y = 0;
                SliderLabel0.Opacity = 1.0f;

                opacity = (!this.enabled || this.labels[(int)intPart].dimmed) ? DimmingFactor : 1;

                if (this.labels[(int)intPart].icon != null)
                {
                    this.SliderImageLabel0.Source = this.labels[(int)intPart].icon;
                    this.SliderImageLabel0.Opacity = opacity;
                    this.SliderImageLabel0.Visibility = Visibility.Visible;
                    this.SliderTextLabel0.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ((TextBlock)this.SliderTextLabel0).Text = this.labels[(int)intPart].text;
                    this.SliderTextLabel0.Opacity = opacity;
                    ((TextBlock)this.SliderTextLabel0).Visibility = Visibility.Visible;
                    this.SliderImageLabel0.Visibility = Visibility.Collapsed;
                }

                this.SliderLabel1.Visibility = Visibility.Collapsed;
            }
            else
            {
                SliderLabel0.Visibility = Visibility.Visible;
                SliderLabel1.Visibility = Visibility.Visible;

                SliderLabel0Transform.Y = 30 * (easedFractionalPart);
                SliderLabel1Transform.Y = -30 * (1 - easedFractionalPart);

                SliderLabel0.Opacity = (1 - easedFractionalPart);
                SliderLabel1.Opacity = (easedFractionalPart);

                opacity = (!this.enabled || this.labels[(int)intPart].dimmed) ? DimmingFactor : 1;

                if (this.labels[(int)intPart].icon != null)
                {
                    this.SliderImageLabel0.Source = this.labels[(int)intPart].icon;
                    this.SliderImageLabel0.Opacity = opacity;
                    this.SliderImageLabel0.Visibility = Visibility.Visible;
                    this.SliderTextLabel0.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ((TextBlock)this.SliderTextLabel0).Text = this.labels[(int)intPart].text;
                    this.SliderTextLabel0.Opacity = opacity;
                    ((TextBlock)this.SliderTextLabel0).Visibility = Visibility.Visible;
                    this.SliderImageLabel0.Visibility = Visibility.Collapsed;
                }

                opacity = (!this.enabled || this.labels[(int)intPart + 1].dimmed) ? DimmingFactor : 1;

                if (this.labels[(int)intPart + 1].icon != null)
                {
                    this.SliderImageLabel1.Source = this.labels[(int)intPart + 1].icon;
                    this.SliderImageLabel1.Opacity = opacity;
                    this.SliderImageLabel1.Visibility = Visibility.Visible;
                    this.SliderTextLabel1.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ((TextBlock)this.SliderTextLabel1).Text = this.labels[(int)intPart + 1].text;
                    this.SliderTextLabel1.Opacity = opacity;
                    ((TextBlock)this.SliderTextLabel1).Visibility = Visibility.Visible;
                    this.SliderImageLabel1.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void SetThumbIcon()
        {
            // The thumb shows the accent colour only while a finger is down.
            if (this.down)
            {
                ((Shape)this.SliderThumbBackground).Fill = (Brush)Application.Current.Resources["PhoneAccentBrush"];
            }
            else
            {
                ((Shape)this.SliderThumbBackground).Fill = new SolidColorBrush(Windows.UI.Colors.Black);
            }
        }

        private void ConfigureRing()
        {
            double extraRadius = -1 * 99.0;

            // edgeAngle is in degrees: half the viewfinder height seen as a chord of the inner
            // ring radius. Example: viewfinder height 562.5 and radius 394 (inner 294) gives
            // asin(281.25/294), about 73 degrees.
            edgeAngle = (180 / Math.PI) * Math.Asin(0.5 * viewfinderImageHeight / (radius - RING_WIDTH));
            // Stays in radians. It leaves room for half the 60 px thumb plus
            // ThumbMarginToVisibleEdge, so the thumb stops 35 px short of the visible edge.
            maxThumbAngle = Math.Asin((0.5 * viewfinderImageHeight - ((SliderThumb.Height * 0.5) + (ThumbMarginToVisibleEdge))) / (radius - RING_WIDTH));

            // When the inner radius is under half the viewfinder height, Asin has no valid result.
            // The arc then becomes a full half ring (edge 90) with a fixed 58 degree thumb travel.
            if ((radius - RING_WIDTH) < (0.5 * viewfinderImageHeight))
            {
                edgeAngle = 90;
                maxThumbAngle = 58.0f * (Math.PI / 180.0f);
            }

            // Bring-in and bring-out rotate the canvas by twice the visible edge angle, so the arc
            // swings fully in from off screen.
            DABringInRotate.From = 2 * edgeAngle;
            DABringOutRotate.To = -2 * edgeAngle;

            double r2 = (radius - 30);

            Canvas.SetLeft(RingGrabber, -r2);
            Canvas.SetTop(RingGrabber, -r2);
            RingGrabber.Size = new Size(2 * r2, 2 * r2);
            // The arcs are centred on 270 degrees and span ±edgeAngle.
            RingGrabber.StartAngle = 270 - edgeAngle;
            RingGrabber.EndAngle = 270 + edgeAngle;
            RingGrabber.ArcThickness = RING_WIDTH;

            Canvas.SetLeft(RingBG, -radius);
            Canvas.SetTop(RingBG, -radius);
            RingBG.Size = new Size(2 * radius, 2 * radius);
            RingBG.StartAngle = 270 - edgeAngle;
            RingBG.EndAngle = 270 + edgeAngle;
            RingBG.ArcThickness = RING_WIDTH;

            // extraRadius is -99, so the accent arc is drawn just inside RingBG's outer radius.
            Canvas.SetLeft(RingAccent, -(radius + extraRadius));
            Canvas.SetTop(RingAccent, -(radius + extraRadius));
            RingAccent.Size = new Size(2 * (radius + extraRadius), 2 * (radius + extraRadius));
            RingAccent.StartAngle = 270 - edgeAngle;
            RingAccent.EndAngle = 270 + edgeAngle;

            // Tags are rebuilt only here, so new labels or a new tagging scheme appear after the
            // next BringIn or ResizeContent.
            this.LabelCanvas.Children.Clear();
            for (int i = 0; i < GetNumTags(); i++)
            {
                Grid myTagGrid = new Grid();
                Canvas.SetLeft(myTagGrid, 0);
                Canvas.SetTop(myTagGrid, 0);
                myTagGrid.Width = TagGridWidth;
                myTagGrid.Height = TagGridHeight;

                CompositeTransform tt = new CompositeTransform();
                tt.TranslateX = -0.5 * myTagGrid.Width;
                // Places the tag just above the inner ring edge. CenterY equals the distance back
                // to the origin, so the rotation pivots around the ring centre.
                tt.TranslateY = -((radius - RING_WIDTH) + TagGridHeight);
                tt.CenterX = 0.5 * myTagGrid.Width;
                tt.CenterY = -tt.TranslateY;
                tt.Rotation = GetTagAngle(i);
                myTagGrid.RenderTransform = tt;

                this.LabelCanvas.Children.Add(myTagGrid);
                myTagGrid.Children.Add(GetTag(i));
            }

            Canvas.SetTop(this.SliderLabelGrid, -SliderLabelGrid.Height / 2.0f);
            Canvas.SetLeft(this.SliderLabelGrid, -radius - TagFontSize);
        }

        private int GetNumTags()
        {
            switch (taggingScheme)
            {
                case TaggingScheme.FirstLast:
                    return 2;
                case TaggingScheme.Quarters:
                    return 4;
                default:
                    return this.labels.Count();
            }
        }

        private double GetTagAngle(int tagIndex)
        {
            if (tagIndex >= this.labels.Count())
            {
                return 0;
            }

            double angle = (180.0f / Math.PI) * this.maxThumbAngle;
            int buttonIndex = 0;
            switch (taggingScheme)
            {
                case TaggingScheme.FirstLast:
                    if (this.labels.Count() < 2)
                    {
                        return 0;
                    }

                    // FirstLast maps tag 0 to label 0 and tag 1 to label Count-1.
                    buttonIndex = tagIndex < 1 ? tagIndex : this.labels.Count() - 2 + tagIndex;
                    break;

                case TaggingScheme.Quarters:
                    if (this.labels.Count()< 4)
                    {
                        return 0;
                    }

                    // Quarters places tags at 0, 1/4, 3/4 and the end, with no middle tag.
                    // Example: 9 labels give tags on labels 0, 2, 6 and 8. Fewer than 4 labels
                    // gives no tags.
                    buttonIndex = (int)Math.Round(QuarterRelativePos[tagIndex] * (this.labels.Count() - 1));
                    break;

                default:
                    buttonIndex = tagIndex;
                    break;
            }

            // The -90 turns a tag placed above the centre to the left side, matching the thumb.
            // The tag's position then follows the same mapping as loc. Example: buttonIndex 0
            // gives -90 - maxThumbAngle in degrees.
            return -90 + angle * ((((2.0 * buttonIndex) / (this.labels.Count() - 1)) - 1));
        }

        private FrameworkElement GetTag(int tagIndex)
        {
            // A tag with no matching label is an empty Image, so the grid stays in place but shows
            // nothing.
            if (tagIndex >= this.labels.Count())
            {
                return new Image();
            }

            int buttonIndex = 0;
            switch (taggingScheme)
            {
                case TaggingScheme.FirstLast:
                    if (this.labels.Count() < 2)
                    {
                        return new Image();
                    }

                    buttonIndex = tagIndex < 1 ? tagIndex : this.labels.Count() - 2 + tagIndex;
                    break;

                case TaggingScheme.Quarters:
                    if (this.labels.Count()< 4)
                    {
                        return new Image();
                    }

                    buttonIndex = (int)Math.Round(QuarterRelativePos[tagIndex] * (this.labels.Count() - 1));
                    break;

                default:
                    buttonIndex = tagIndex;
                    break;
            }

            if (this.labels[buttonIndex].icon != null)
            {
                return new Image()
                {
                    Source = this.labels[buttonIndex].icon,
                    Width = 16.0f,
                    Height = 16.0f
                };
            }

            return new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = TagFontSize,
                Foreground = new SolidColorBrush(Windows.UI.Colors.White),
                IsHitTestVisible = false,
                Text = this.labels[buttonIndex].text,
            };
        }

        public static readonly DependencyProperty ThumbIconProperty =
            DependencyProperty.Register(
                 "ThumbIcon",
                 typeof(string),
                 typeof(CurvedSlider),
                 new PropertyMetadata(null, new PropertyChangedCallback(ThumbIconChanged))
            );

        private static void ThumbIconChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var slider = sender as CurvedSlider;

            if ((string)(e.NewValue) == string.Empty)
            {
                slider.SliderThumb.Visibility = Visibility.Collapsed;
            }
            else
            {
                slider.SliderThumb.Visibility = Visibility.Visible;
                slider.SliderThumbIcon.Source = new BitmapImage(new Uri("ms-appx://" + (string)(e.NewValue)));
            }
        }

        public int SliderSlot
        {
            set
            {
                // Each slot moves the ring outward by one ring width. Example: slot 0 gives radius
                // 294 and slot 1 gives 394.
                this.radius = value * RING_WIDTH + 294;
            }
        }

        public string ThumbIcon
        {
            get { return (string)GetValue(ThumbIconProperty); }
            set { SetValue(ThumbIconProperty, value); }
        }


        public Boolean IsOnManipulation()
        {
            return this.down;
        }


        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CurvedSliderPeer(this);
        }

        private class CurvedSliderPeer : FrameworkElementAutomationPeer
        {

            public CurvedSliderPeer(CurvedSlider control)
                : base(control)
            {
            }

            protected override string GetClassNameCore()
            {
                CurvedSlider owner = Owner as CurvedSlider;

                if (owner != null)
                {
                    var element = owner.SliderThumb;

                    if (element != null)
                    {
                        var source = (BitmapImage)owner.SliderThumbIcon.Source;
                        string sliderName = source.UriSource.ToString();

                        if (sliderName.Contains("slider_handle_wb"))
                        {
                            owner.SliderThumbIcon.SetValue(AutomationProperties.AutomationIdProperty, "SliderHandle_wb");
                        }
                        else if (sliderName.Contains("slider_handle_iso"))
                        {
                            owner.SliderThumbIcon.SetValue(AutomationProperties.AutomationIdProperty, "SliderHandle_iso");
                        }
                        else if (sliderName.Contains("slider_handle_ss"))
                        {
                            owner.SliderThumbIcon.SetValue(AutomationProperties.AutomationIdProperty, "SliderHandle_ss");
                        }
                        else if (sliderName.Contains("slider_handle_fd"))
                        {
                            owner.SliderThumbIcon.SetValue(AutomationProperties.AutomationIdProperty, "SliderHandle_fd");
                        }
                        else if (sliderName.Contains("slider_handle_ev"))
                        {
                            owner.SliderThumbIcon.SetValue(AutomationProperties.AutomationIdProperty, "SliderHandle_ev");
                        }
                    }
                }

                if (Owner != null)
                {
                    return Owner.GetType().Name;
                }

                return string.Empty;
            }
        }
    }
}
