/*
 * Draws a round capture button with a wheel of mode icons around it, and turns touch on three hit
 * areas into capture, long-press, flick and mode-change events. A press on an area captures the
 * pointer and starts a gesture. Once a move passes a threshold, the gesture locks either to a
 * horizontal flick that slides the button along X or to a vertical drag that turns the wheel; on
 * release, the distance dragged decides the outcome. The shared values posX and posY hold that
 * progress, and SetGeometry turns them and the current mode into icon positions, sizes and
 * visibility. SetModes must supply at least one mode before any call that lays out icons, because
 * layout indexes the per-mode lists by the current mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Sensors;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Shapes;
using Lumia.CameraApp.Utils;

namespace Lumia.CameraApp.Controls
{
    public sealed partial class CaptureButton
    {
        #region Constants

        /// <summary>
        /// TravelX and TravelY are the drag distances, in pixels, that move posX and posY by one
        /// unit; for example, a 35 px vertical drag gives posY 0.5.
        /// </summary>
        private const double TravelX = 30;
        private const double TravelY = 70;
        /// <summary>
        /// Size ratio of a neighbouring icon to the selected one: a 106 px icon one step away
        /// shrinks to 48 px.
        /// </summary>
        private const double IconShrinkFactor = (48.0 / 106.0);
        /// <summary>
        /// Icons sit on a circle of this radius, placed relative to IconWheelCenterX and spaced
        /// IconGap radians apart.
        /// </summary>
        private const double IconWheelRadius = 150.0;
        private const double IconWheelCenterX = 73;
        private const double GridSize = 106.0;
        private const double IconGap = 0.6458;
        private const double NonSelectedOpacity = 0.3;
        /// <summary>
        /// Pixels of movement along an axis before a gesture locks to a direction and stops
        /// counting as a tap.
        /// </summary>
        private const double ManipulationThreshold = 10;
        /// <summary>
        /// Milliseconds a middle press must last before LongPressStarted fires.
        /// </summary>
        private const int LONG_PRESS_KICK_IN_TIME = 500;
        public class FlickedEventArgs : EventArgs
        {
            /// <summary>
            /// Carries the on state after the flick has toggled it.
            /// </summary>
            public bool FlickedOn { get; private set; }
            public FlickedEventArgs(bool on)
            {
                FlickedOn = on;
            }
        }

        public class ModeChangedEventArgs : EventArgs
        {
            /// <summary>
            /// NewMode is the target mode; NewIndexLowerThanPrevious is true when it is below the
            /// mode before the change.
            /// </summary>
            public int NewMode { get; private set; }
            public bool NewIndexLowerThanPrevious { get; private set; }

            public ModeChangedEventArgs(int _newMode, bool newIndexLowerThanPrevious)
            {
                NewMode = _newMode;
                NewIndexLowerThanPrevious = newIndexLowerThanPrevious;
            }
        }

        /// <summary>
        /// Smoothing weight for horizontal drags: each move sets posX halfway between its old value
        /// and the position the drag points at.
        /// </summary>
        private const double RCCoefficient = 0.5;

        #endregion

        #region Events

        /// <summary>
        /// Each event is raised only when it has subscribers; Pressed, Unpressed, CaptureRequested,
        /// LongPressStarted and LongPressStopped pass null as their arguments.
        /// </summary>
        public event EventHandler<FlickedEventArgs> Flicked;
        public event EventHandler CaptureRequested;
        public event EventHandler<ModeChangedEventArgs> ModeChanged;
        public event EventHandler ResetRequested;
        public event EventHandler Pressed;
        public event EventHandler LongPressStarted;
        public event EventHandler LongPressStopped;
        public event EventHandler Unpressed;

        #endregion

        #region Private Fields

        /// <summary>
        /// Changes to this value are copied into posY and laid out again, so animating Pos moves
        /// the wheel the same way a vertical drag does.
        /// </summary>
        private static readonly DependencyProperty PosProperty = DependencyProperty.Register("Pos", typeof(double), typeof(CaptureButton), new PropertyMetadata(null, PosChanged));
        
        private double Pos
        {
            get
            {
                return (double)GetValue(PosProperty);
            }
            set
            {
                SetValue(PosProperty, value);
            }			
        }
        
        /// <summary>
        /// 1 is the off rest position and 0 the on rest position; a drag keeps posX in [0,1] while
        /// off and in [-1,1] while on.
        /// </summary>
        private double posX = 1.0;
        /// <summary>
        /// Fractional offset of the wheel from the current mode, kept in [-1,1] and 0 at rest.
        /// </summary>
        private double posY = 0.0;
        private List<BitmapImage> modeImages = new List<BitmapImage>();
        private bool on = false;
        private bool modeSwitchingEnabled = true;
        /// <summary>
        /// Set when the control's state is reset mid-gesture; for the rest of that gesture the
        /// handlers only redraw, until the next press clears it.
        /// </summary>
        private bool manipulationCanceled = false;
        /// <summary>
        /// Becomes true once a gesture passes the threshold and stays fixed until the next press;
        /// directionHorizontal records which axis was chosen.
        /// </summary>
        private bool directionLocked = false;
        private bool directionHorizontal = false;
        private int modeAmount = 0;
        private int mode = 0;
        private List<TranslateTransform> iconTranslateTransforms = new List<TranslateTransform>();
        private List<Image> iconImages = new List<Image>();
        private List<Rectangle> iconBackgrounds = new List<Rectangle>();
        private List<DoubleAnimation> orientationAnimations = new List<DoubleAnimation>();
        private SimpleOrientation currentOrientation = SimpleOrientation.Rotated90DegreesCounterclockwise;
        private bool isHorizontallyFlickable = false;
        /// <summary>
        /// Both points are in root coordinates, because the handlers pass null to GetCurrentPoint.
        /// </summary>
        private Point touchStartPoint;
        private Point touchLatestPoint;
        private bool overrideVisualState = false;
        private bool highlightMiddleIcon = false;
        private DispatcherTimer pressTimer;
        private UIElement pointerGrabber;
        /// <summary>
        /// True from a press in contact until its release, cancel or capture loss, so only the
        /// first of those completes the gesture.
        /// </summary>
        private bool touchActionOn = false;
        private bool m_isLongPressed = false;
        /// <summary>
        /// The handler hooked to SnapToNewMode.Completed for the pending animated mode change, kept
        /// so it can be unhooked.
        /// </summary>
        private EventHandler<object> snapCompleted;

        #endregion

        /// <summary>
        /// InitializeComponent must run first, because the touch-area setup writes to named
        /// elements it creates.
        /// </summary>
        public CaptureButton()
        {
            InitializeComponent();
            SetupTouchAreas();
            ResizeContent();
        }

        #region Public Methods

        private void ResetModeSwitch()
        {
            SetGeometry();
        }

        /// <summary>
        /// Rotates every mode icon from the angle of the previous orientation to the angle
        /// OrientationUtils picks; pausing first lets From and To be replaced before the storyboard
        /// restarts.
        /// </summary>
        public void SetOrientation(SimpleOrientation orientation)
        {
            StoryBoardOrientation.Pause();
            int newAngle = OrientationUtils.GetTargetAngle(currentOrientation, orientation);
            foreach(var anim in orientationAnimations)
            {
                anim.From = OrientationUtils.GetAngleFromOrientation(currentOrientation);
                anim.To = newAngle;
            }
            currentOrientation = orientation;
            StoryBoardOrientation.Begin();
        }

        /// <summary>
        /// This setter and the ones below it also reset posX and posY to rest and cancel any
        /// gesture in progress.
        /// </summary>
        public void SetHorizontallyFlickable(bool isHorizontallyFlickable)
        {
            this.isHorizontallyFlickable = isHorizontallyFlickable;
            ResetLocations();            
        }

        public void SetModeSwitchingEnabled(bool modeSwitchingEnabled)
        {
            this.modeSwitchingEnabled = modeSwitchingEnabled;
            ResetLocations();
        }

        public void SetOn()
        {
            on = true;
            ResetLocations();
        }

        public void SetOff()
        {
            on = false;
            ResetLocations();
        }

        public void SetModes(List<String> newModeImages)
        {
            modeAmount = newModeImages.Count();

            modeImages.Clear();
            foreach (var item in newModeImages)
            {
                modeImages.Add(new BitmapImage(new Uri("ms-appx://" + item)));
            }

            CreateIcons();
            SetMode(0);
        }

        /// <summary>
        /// The valid range is 0 to modeAmount-1; setting a mode also switches the button off and
        /// moves everything back to rest.
        /// </summary>
        public void SetMode(int newMode)
        {
            if (newMode < 0 || newMode >= modeAmount)
                throw new ArgumentOutOfRangeException("newMode", "No mode corresponds the given index");
            mode = newMode;
            SetOff();
        }

        public int GetMode()
        {
            return mode;
        }

        /// <summary>
        /// While true, the selected icon keeps the accent highlight even when it is not pressed.
        /// </summary>
        public void OverrideVisualState(bool overrideVisualState)
        {
            this.overrideVisualState = overrideVisualState;
            UpdateHighlight();
        }


        public void StartShowing()
        {
            ShowStoryboard.Begin();
        }

        public void StartHiding()
        {
            HideStoryboard.Begin();
        }

        /// <summary>
        /// Turns hit testing for the whole control on or off; when off, pointer events stop
        /// reaching the touch grids.
        /// </summary>
        public void ActivateTouch(bool state)
        {
            IsHitTestVisible = state;
        }

        #endregion

        #region Internal Logic

        /// <summary>
        /// Chooses the rest posX for the current on state, redraws, and marks any running gesture
        /// as canceled.
        /// </summary>
        private void ResetLocations()
        {
            if (on)
            {
                posX = 0.0;
            }
            else
            {
                posX = 1.0;
            }
            posY = 0.0;
            SetGeometry();
            manipulationCanceled = true;
        }

        private static void PosChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Static property callback: the instance comes from sender, and the new Pos value
            // becomes its posY.
            var cb = (CaptureButton)sender;
            cb.posY = (double)e.NewValue;
            cb.SetGeometry();
        }

        private void OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if ( e.Pointer.IsInContact )
            {
                ( sender as Grid ).CapturePointer( e.Pointer );
                e.Handled = true;
                touchActionOn = true;

                OnInternalManipulationStarted(sender, e.GetCurrentPoint(null).Position);
            }
        }

        /// <summary>
        /// A press on the middle grid highlights the selected icon, raises Pressed and arms the
        /// long-press timer; presses on the side grids do none of these.
        /// </summary>
        private void OnInternalManipulationStarted(object sender, Point manipulationOrigin)
        {
            posX = on ? 0.0 : 1.0;
            directionLocked = false;
            manipulationCanceled = false;
            touchStartPoint = manipulationOrigin;
            touchLatestPoint = touchStartPoint;
            if (sender == TouchGridMiddle)
            {
                highlightMiddleIcon = true;
                if (Pressed != null)
                    Pressed(this, null);
                StartPressTimer();
            }

            // Any running snap animation jumps to its end before the new gesture starts reading
            // positions.
            SnapToNewMode.SkipToFill();
            UpdateHighlight();
        }

        private void OnPointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if ( e.Pointer.IsInContact )
                OnInternalManipulationDelta(sender, e.GetCurrentPoint(null).Position);
        }

        private void OnInternalManipulationDelta(object sender, Point newPoint)
        {
            // The delta uses the point stored by the previous call, before that point is replaced,
            // so each step acts on the offset as of the prior move event.
            var currentDelta = new Point(touchLatestPoint.X - touchStartPoint.X,
                                         touchLatestPoint.Y - touchStartPoint.Y);

            touchLatestPoint.X = newPoint.X;
            touchLatestPoint.Y = newPoint.Y;
            
            if (manipulationCanceled)
            {
                SetGeometry();
                return;
            }

            if (!directionLocked)
            {
                // Horizontal movement counts only when flicking is allowed, and vertical only
                // while off with mode switching enabled. Horizontal is chosen whenever X passed
                // the threshold. Locking cancels the long-press timer and raises Unpressed.
                if ((Math.Abs(currentDelta.X) > ManipulationThreshold && isHorizontallyFlickable) ||
                    (Math.Abs(currentDelta.Y) > ManipulationThreshold && !on && modeSwitchingEnabled))
                {
                    directionLocked = true;
                    directionHorizontal = Math.Abs(currentDelta.X) > ManipulationThreshold ? true : false;
                    ClearPressTimer();
                    if (Unpressed != null)
                        Unpressed(this, null);
                }
                else
                {
                    SetGeometry();
                    return;
                }
            }

            if (directionHorizontal)
            {
                if (isHorizontallyFlickable)
                {
                    if (on)
                    {
                        // While off, at posX 1, a drag of -15 px aims at 1 + (-0.5) = 0.5, giving
                        // posX 0.5*1 + 0.5*0.5 = 0.75; further moves with the same drag approach
                        // 0.5. While on, the target is the drag alone, so -30 px aims at -1.
                        posX = RCCoefficient * posX + RCCoefficient * (currentDelta.X / TravelX);
                    }
                    else
                    {
                        posX = RCCoefficient * posX + RCCoefficient * (1.0 + (currentDelta.X / TravelX));
                    }

                    // Clamps posX to [0,1] while off and to [-1,1] while on.
                    if (posX > 1.0)
                    {
                        posX = 1.0;
                    }

                    if (posX < (on ? -1.0 : 0.0))
                    {
                        posX = on ? -1.0 : 0.0;
                    }
                }
            }
            else
            {
                // posY is the plain ratio, so 35 px gives 0.5. It is held at 0 toward any side
                // with no further mode: the first mode cannot go below 0 and the last cannot go
                // above 0.
                posY = (currentDelta.Y / TravelY);
                var maximum = (mode >= (modeImages.Count()-1)) ? 0.0 : 1.0;
                var minimum = (mode <= 0) ? 0.0 : -1.0;
                if (posY > maximum)
                {
                    posY = maximum;
                }
                if (posY < minimum)
                {
                    posY = minimum;
                }
            }
            SetGeometry();
        }

        private void OnPointerCanceled(object sender, PointerRoutedEventArgs e)
        {
            // A cancel ends the gesture like a release but never requests a capture; capture loss
            // below does the same.
            if ( touchActionOn )
            {
                touchActionOn = false;
                ( sender as Grid ).ReleasePointerCaptures();
                OnInternalManipulationCompleted(sender);
            }
        }

        private void OnPointerReleased(object sender, PointerRoutedEventArgs e)
        {
            if ( touchActionOn )
            {
                touchActionOn = false;
                ( sender as Grid ).ReleasePointerCaptures();
                // An unlocked release on the middle grid is a tap and requests a capture, even
                // after a long press has begun; LongPressStopped then follows in the completion
                // step.
                if ( !directionLocked )
                {
                    if ( sender == TouchGridMiddle )
                    {
                        ClearPressTimer();
                        if ( CaptureRequested != null )
                            CaptureRequested( this, null );
                    }
                }
                OnInternalManipulationCompleted( sender );
            }
        }

        private void OnPointerCaptureLost( object sender, PointerRoutedEventArgs e )
        {
            if ( touchActionOn )
            {
                touchActionOn = false;
                ( sender as Grid ).ReleasePointerCaptures();
                OnInternalManipulationCompleted( sender );
            }
        }

        /// <summary>
        /// Decides the outcome of the gesture from the grid it started on, the locked axis, and how
        /// far posX or posY moved.
        /// </summary>
        private void OnInternalManipulationCompleted(object sender)
        {
            highlightMiddleIcon = false;
            // A press that ends before the timer fires is no long press.
            ClearPressTimer();
            if (m_isLongPressed)
            {
                m_isLongPressed = false;
                if (LongPressStopped != null)
                    LongPressStopped(this, null);
                SetGeometry();
            }
            if (manipulationCanceled)
            {
                SetGeometry();
                return;
            }


            // An unlocked release on a side grid, while off with switching enabled, steps one mode
            // toward that side with an animation; at either end of the list nothing happens.
            if (!directionLocked && modeSwitchingEnabled && !on)
            {
                // Mode switching started
                if (sender == TouchGridRight && mode < (modeImages.Count - 1))
                {
                    SetModeWithAnimation(mode + 1);
                    
                }
                else if (sender == TouchGridLeft && mode > 0)
                {
                    SetModeWithAnimation(mode - 1);
                }
            }
            else
            {
                if (directionHorizontal)
                {
                    // While on, posX below -0.5 requests a reset when the event has listeners.
                    // Otherwise, posX below 0.5 while off turns the button on, and posX above 0.5
                    // while on turns it off.
                    if (on && (posX < -0.5) && (ResetRequested != null))
                    {
                        ResetRequested(this, EventArgs.Empty);
                    }
                    else if ((!on && posX < 0.5) || (on && posX > 0.5))
                    {
                        on = !on;
                        if (Flicked != null)
                        {
                            Flicked(this, new FlickedEventArgs(on));
                        }
                    }

                    // SetOn and SetOff move the positions back to rest for the new state.
                    if (on)
                    {
                        SetOn();
                    }
                    else
                    {
                        SetOff();
                    }
                    SetGeometry();
                    return;
                }
                var oldMode = mode;
                // A posY beyond half a step in either direction commits one mode change, so posY
                // 0.6 gives mode+1; the clamp in the drag step keeps the result inside the mode
                // range.
                if (posY < -0.5)
                {
                    mode--;
                }
                else if (posY > 0.5)
                {
                    mode++;
                }
                posY = 0.0;
                SetGeometry();

                // ModeChanged fires only if the mode actually changed.
                if (ModeChanged != null && mode != oldMode )
                {
                    ModeChanged(this, new ModeChangedEventArgs(mode, oldMode > mode));
                }
            }
        }

        private void SetModeWithAnimation(int newMode)
        {
            // ModeChanged is raised at once with the target mode, while the mode field changes
            // only when the snap animation completes.
            if (ModeChanged != null && mode != newMode)
            {
                isHorizontallyFlickable = false; // Prevent mode change if a mode change animation is occurring
                ModeChanged(this, new ModeChangedEventArgs(newMode, newMode < mode));
            }

            AnimateChange(newMode);
        }

        private void AnimateChange(int newMode)
        {
            double from = 0.0;
            double to;
            // The snap runs from the current mode toward one step up (+1) or down (-1); on
            // completion posY returns to 0 and SetMode applies the new mode, which also switches
            // the button off.
            to = (newMode > mode) ? 1.0 : -1.0;

            SnapAnimation.From = from;
            SnapAnimation.To = to;

            // One handler per animation: a handler left from an earlier change would apply its
            // stale mode when this one completes.
            if (snapCompleted != null)
            {
                SnapToNewMode.Completed -= snapCompleted;
            }
            snapCompleted = delegate(object s, object args)
            {
                posY = 0.0;
                SetMode(newMode);
            };
            SnapToNewMode.Begin();
            SnapToNewMode.Completed += snapCompleted;
        }

        private void SetupTouchAreas()
        {
            // With these constants, cos and sin of 0.6458 are about 0.799 and 0.602. That gives
            // vertOffset about 90.3 and iconDistToCenter about |73 - 119.8| = 46.8, so each side
            // grid is about 93.6 wide. Overflow is about 90.3 - 53 - 24 = 13.3, so each side grid
            // is about 48 + 26.6 = 74.6 high.
            double iconDistToCenter = Math.Abs(IconWheelCenterX - IconWheelRadius * Math.Cos( (double) IconGap));
            double vertOffset = Math.Abs(IconWheelRadius * Math.Sin( (double) IconGap));
            double overflow = vertOffset - (GridSize/2.0) - 24.0;
            if (overflow < 0)
            {
                overflow = 0;
            }

            TouchGridMiddle.Width = GridSize;
            TouchGridMiddle.Height = GridSize;

            // X = 73 - 53 - 150 = -130, which is the rest position of the selected icon.
            TouchGridMiddleTranslateTransform.X = IconWheelCenterX - (GridSize/2) - IconWheelRadius;
            TouchGridMiddleTranslateTransform.Y = -53;

            TouchGridLeft.Width = 2.0 * iconDistToCenter;
            TouchGridLeft.Height = 48.0 + (2 * overflow);

            TouchGridLeftTranslateTransform.X = -TouchGridLeft.Width;
            TouchGridLeftTranslateTransform.Y = vertOffset - 24.0 - overflow;

            TouchGridRight.Width = 2.0 * iconDistToCenter;
            TouchGridRight.Height = 48.0 + (2*overflow);

            TouchGridRightTranslateTransform.X = -TouchGridRight.Width;
            TouchGridRightTranslateTransform.Y = -vertOffset - 24.0 - overflow;
        }

        /// <summary>
        /// For each mode, builds a grid holding a round background and an image, and appends
        /// matching entries to the four lists. Images start at size 0 until SetGeometry sizes them.
        /// </summary>
        private void CreateIcons()
        {
            // The icons of an earlier mode list go, so that index i names the icon of mode i.
            foreach (var img in iconImages)
            {
                ButtonsContainer.Children.Remove((UIElement)img.Parent);
            }
            foreach (var anim in orientationAnimations)
            {
                StoryBoardOrientation.Children.Remove(anim);
            }
            iconTranslateTransforms.Clear();
            iconImages.Clear();
            iconBackgrounds.Clear();
            orientationAnimations.Clear();

            for (int i = 0; i < modeAmount; i++)
            {
                var grid = new Grid();
                grid.Width = GridSize;
                grid.Height = GridSize;

                var tt = new TranslateTransform();
                iconTranslateTransforms.Add(tt);
                tt.X = 0;
                tt.Y = 0;
                grid.RenderTransform = tt;

                ButtonsContainer.Children.Insert(ButtonsContainer.Children.Count, grid);

                var rect = new Rectangle();
                rect.Width = GridSize;
                rect.Height = GridSize;
                // Corner radii of half the size make the background a circle.
                rect.RadiusX = 53;
                rect.RadiusY = 53;
                rect.Fill = new SolidColorBrush(Colors.Black);
                rect.Fill.Opacity = NonSelectedOpacity;
                rect.IsHitTestVisible = false;
                rect.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                rect.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center;
                grid.Children.Add(rect);

                iconBackgrounds.Add(rect);

                var img = new Image();
                iconImages.Add(img);
                img.Width = 0;
                img.Height = 0;
                img.RenderTransformOrigin = new Point(0.5, 0.5);
                img.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                img.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center;
                img.IsHitTestVisible = false;
                var source = modeImages[i];
                img.Source = source;
                var rotate = new RotateTransform();
                rotate.Angle = 0;
                img.RenderTransform = rotate;
                grid.Children.Add(img);

                // Each icon gets its own rotation animation in StoryBoardOrientation, so
                // SetOrientation turns all icons together.
                var anim = new DoubleAnimation();
                orientationAnimations.Add(anim);
                Storyboard.SetTarget(anim, rotate);
                Storyboard.SetTargetProperty(anim, "(RotateTransform.Angle)");
                anim.Duration = TimeSpan.FromSeconds(0.5);
                var ease = new ExponentialEase();
                ease.EasingMode = EasingMode.EaseInOut;
                anim.EasingFunction = ease;
                StoryBoardOrientation.Children.Add(anim);
            }
        }

        private void SetGeometry()
        {
            for(int i = 0; i < modeAmount; ++i)
            {
                // Each icon sits at angle π + IconGap × (i - mode - posY); offset 0 lands at X
                // -130, Y -53. Scale falls linearly from 1 at offset 0 to 48/106 at offset 1. It
                // reaches 0 near offset 1.83; offset 2 gives about -0.09, which is clamped to 0.
                double rootOffset = (double)i - (double)mode - posY;
                iconTranslateTransforms[i].X = IconWheelCenterX - (GridSize/2) + IconWheelRadius * Math.Cos(((double)System.Math.PI) + (IconGap * rootOffset));
                iconTranslateTransforms[i].Y = -(GridSize/2) + IconWheelRadius * Math.Sin(((double)System.Math.PI) + (IconGap * rootOffset));
                double scale = IconShrinkFactor + ((1.0 - IconShrinkFactor) * (1.0 - Math.Abs(rootOffset)));
                if (scale < 0.0)
                {
                    scale = 0.0;
                }
                iconImages[i].Width = GridSize * (scale);
                iconImages[i].Height = GridSize * (scale);
                iconBackgrounds[i].Width = GridSize * (scale);
                iconBackgrounds[i].Height = GridSize * (scale);

                // Neighbouring icons show only while off with mode switching enabled; otherwise
                // only the selected icon shows.
                if (i == mode || (modeSwitchingEnabled && !on))
                {
                    iconImages[i].Visibility = Visibility.Visible;
                    iconBackgrounds[i].Visibility = Visibility.Visible;
                }
                else
                {
                    iconImages[i].Visibility = Visibility.Collapsed;
                    iconBackgrounds[i].Visibility = Visibility.Collapsed;
                }
            }

            // The middle grid slides with posX: 30 px left when on at rest, and 60 px at posX -1.
            TouchGridMiddleTranslateTransform.X = IconWheelCenterX - (GridSize/2) - IconWheelRadius + (posX - 1.0) * TravelX;

            // Do this last because the touch area icon and the mode icon are at the same position, but we
            // want the mode icon to cover the touch area icon in z-order.
            if (posY == 0.0)
            {
                // While the wheel is at rest, the selected icon follows the same X shift.
                iconTranslateTransforms[mode].X = IconWheelCenterX - (GridSize/2) - IconWheelRadius + ((posX - 1.0) * TravelX);
            }

            UpdateHighlight();
        }

        public void ResizeContent()
        {
            // Scales the whole canvas to 80%.
            CanvasTransform.ScaleX = 0.8;
            CanvasTransform.ScaleY = 0.8;
        }

        /// <summary>
        /// The selected icon takes the app's PhoneAccentBrush at full opacity while pressed or
        /// overridden; every other icon gets a new black brush at NonSelectedOpacity.
        /// </summary>
        private void UpdateHighlight()
        {
            for (int i = 0; i < modeAmount; ++i)
            {
                if (i == mode && (overrideVisualState || highlightMiddleIcon))
                {
                    iconBackgrounds[i].Opacity = 1;
                    iconBackgrounds[i].Fill = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];
                }
                else
                {
                    iconBackgrounds[i].Opacity = NonSelectedOpacity;
                    iconBackgrounds[i].Fill = new SolidColorBrush(Colors.Black);
                }
            }
        }

        private void StartPressTimer()
        {
            // Any earlier timer is dropped first, so only one long-press countdown runs; clearing
            // the flag makes each new press start as not long-pressed.
            ClearPressTimer();
            m_isLongPressed = false;
            pressTimer = new DispatcherTimer();
            pressTimer.Tick += PressTimer_Tick;
            pressTimer.Interval = new TimeSpan(0, 0, 0, 0, LONG_PRESS_KICK_IN_TIME);
            pressTimer.Start();
        }

        private void ClearPressTimer()
        {
            // Unhooks, stops and forgets the timer; does nothing when no timer is armed.
            if ( pressTimer != null )
            {
                pressTimer.Tick -= PressTimer_Tick;
                pressTimer.Stop();
                pressTimer = null;
            }
        }

        private void PressTimer_Tick(object sender, object e)
        {
            // The timer is cleared on its first tick, so it fires only once per press; after that
            // the press counts as long.
            ClearPressTimer();
            m_isLongPressed = true;
            if (LongPressStarted != null)
                LongPressStarted(this, null);
        }

        #endregion Private methods

        #region AutomationPeer

        /// <summary>
        /// Used to emulate setting mode during UI Automation.
        /// </summary>
        public void SetCaptureMode( int newMode )
        {
            // Goes through SetMode, so it has the same range check and switches the button off.
            this.SetMode( newMode );
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Supplies the peer that assigns automation ids to the icons.
            return new CaptureButtonPeer(this);
        }


        /// <summary>
        /// AutomationPeer for testability - Telemetry Framework
        /// </summary>
        private class CaptureButtonPeer : FrameworkElementAutomationPeer
        {
            public CaptureButtonPeer(CaptureButton control)
                : base(control)
            {
            }

            protected override string GetClassNameCore()
            {
                
                // Before returning the class name, tags each icon image with an AutomationId made
                // of the owner's type name plus its index, such as CaptureButton0. Without an
                // owner it returns an empty string.
                CaptureButton captureButton = Owner as CaptureButton;
                if (captureButton != null)
                {
                    var requiredCaptureBtn = captureButton.CaptureBtn;
                    if (requiredCaptureBtn != null)
                    {
                        for (int curItem = 0; curItem < captureButton.iconImages.Count; curItem++)
                        {
                            captureButton.iconImages[curItem].SetValue(AutomationProperties.AutomationIdProperty, Owner.GetType().Name + curItem.ToString());
                        }
                    }
                }

                if (Owner != null)
                    return Owner.GetType().Name;

                return string.Empty;
            }
        }
        #endregion
    }
}
