using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class BlurAreaControl : ViewModel.IoC.InjectableUserControl
    {
        #region Constants
        /// <summary>
        /// Lower bound in pixels for the band height and the circle diameter while pinching, so a
        /// pinch can never shrink the outline away.
        /// </summary>
        private const double MinBlurSize = 50;
        /// <summary>
        /// Idle time before the outline starts fading; the fade itself lasts another half second in
        /// the XAML storyboards.
        /// </summary>
        private const int Interval = 2; // Seconds
        #endregion

        #region Properties

        public BlurViewModel BlurViewModel { get; set; }

        #endregion

        private readonly DispatcherTimer _blurAreaAnimationTimer;

        #region Manipulation

        public event EventHandler OnBlurAreaManipulationStarted;

        public event EventHandler OnBlurAreaManipulationCompleted;

        public event EventHandler OnBlurAreaTap;

        private bool _manipulationDeltaOccured;

        #endregion

        public BlurAreaControl()
        {
            InitializeComponent();

            // The base class has injected BlurViewModel, so the outlines' bindings reach it.
            DataContext = BlurViewModel;

            _blurAreaAnimationTimer = new DispatcherTimer();
            _blurAreaAnimationTimer.Tick += OnBlurAreaAnimationTimerTick;
            _blurAreaAnimationTimer.Interval = TimeSpan.FromSeconds(Interval);
        }

        public void Activate()
        {
            // Both outlines start hidden on activation; they only appear after a mode or state
            // change or a touch.
            CircularBlurArea.Visibility = Visibility.Collapsed;
            RectangularBlurArea.Visibility = Visibility.Collapsed;

            BlurViewModel.BlurModeChanged += OnBlurModeChanged;
            BlurViewModel.BlurStateChanged += OnBlurStateChanged;
            // A finger on the picture moves the area while the blur tool is open.
            IsHitTestVisible = true;

            // Sizes the control for the orientation already current, because no orientation event
            // fires for it.
            SetLayoutRootDimension(BlurViewModel.AppPageOrientation);
        }

        /// <summary>
        /// Unsubscribes the same handlers that Activate adds, so calling Activate again after
        /// Deactivate does not double them.
        /// </summary>
        public void Deactivate()
        {

            BlurViewModel.BlurModeChanged -= OnBlurModeChanged;
            BlurViewModel.BlurStateChanged -= OnBlurStateChanged;
            IsHitTestVisible = false;
        }

        public void ResetBlurArea()
        {
            BlurViewModel.ResetBlurArea();
        }


        public void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ChangeOrientation(e.Orientation);
        }

        public void ChangeOrientation(PageOrientation orientation)
        {
            switch (orientation)
            {
                // Only LandscapeRight gets a fixed size and top-centre placement; every other
                // orientation, LandscapeLeft included, stretches to the parent.
                case PageOrientation.LandscapeRight:

                    HorizontalAlignment = HorizontalAlignment.Center;
                    VerticalAlignment = VerticalAlignment.Top;

                    SetLayoutRootDimension(orientation);

                    break;

                default:

                    HorizontalAlignment = HorizontalAlignment.Stretch;
                    VerticalAlignment = VerticalAlignment.Stretch;

                    SetLayoutRootDimension(orientation);

                    break;
            }
        }

        private void LayoutRoot_Tap(object sender, GestureEventArgs e)
        {
            if (OnBlurAreaTap != null)
            {
                OnBlurAreaTap(this, e);
            }
        }

        private void OnBlurModeChanged(object sender, EventArgs e)
        {
            RestartBlurAreaAnimation();
        }

        private void OnBlurStateChanged(object sender, EventArgs e)
        {
            // Turning the blur off leaves any running fade alone instead of showing the outline
            // again.
            if (BlurViewModel.BlurState != BlurToggle.Off)
            {
                RestartBlurAreaAnimation();
            }
        }

        private void RestartBlurAreaAnimation()
        {
            // Stopping first cancels a pending fade, so the outline stays fully visible for a
            // whole new interval.
            StopAnimations();
            ShowBlurArea();
            _blurAreaAnimationTimer.Start();
        }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            if (OnBlurAreaManipulationCompleted != null)
            {
                OnBlurAreaManipulationCompleted(this, e);
            }

            // Starts the idle countdown only when the finger lifts; the manipulation start stopped
            // it, so the outline stays visible while being dragged.
            _blurAreaAnimationTimer.Start();

            // The view model is updated once per gesture, and only when something actually moved,
            // so a plain tap does not trigger it.
            if (_manipulationDeltaOccured)
            {
                BlurViewModel.UpdateBlurArea();
                _manipulationDeltaOccured = false;
            }

            base.OnManipulationCompleted(e);
        }

        private void LayoutRoot_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            if (OnBlurAreaManipulationStarted != null)
            {
                OnBlurAreaManipulationStarted(sender, e);
            }

            StopAnimations();
            ShowBlurArea();
        }

        private void StopAnimations()
        {
            RectangularAnimation.Stop();
            CircularAnimation.Stop();
            _blurAreaAnimationTimer.Stop();
        }

        #region Manipulation

        private void LayoutRoot_OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Set before the switch, so OnManipulationCompleted updates the view model even if the
            // selected blur type matches neither case.
            _manipulationDeltaOccured = true;
            // This is the rectangle that presents the image inside the LayoutRoot
            var imageDisplayRect = BlurViewModel.GetImageDisplayRect();

            switch (BlurViewModel.SelectedBlur)
            {
                case BlurEffectType.LinearBlur:
                    MoveRectangularArea(e, imageDisplayRect);
                    break;

                case BlurEffectType.RadialBlur:
                    MoveCircularArea(e, imageDisplayRect);
                    break;
            }
        }

        private void MoveRectangularArea(ManipulationDeltaEventArgs e, Windows.Foundation.Rect imageDisplayRect)
        {
            var top = Canvas.GetTop(RectangularBlurArea);
            var height = RectangularBlurArea.ActualHeight;
            // The centre is taken before this frame's translation, so a pinch rescales around the
            // old centre and this frame's drag is dropped.
            var centerY = top + height / 2;

            top += e.DeltaManipulation.Translation.Y;

            if (e.PinchManipulation != null)
            {
                height = RectangularBlurArea.ActualHeight * e.PinchManipulation.DeltaScale;
                // The band height stays between MinBlurSize and the image height. Example: an
                // image 600 high with a 400 band pinched by 2 gives 600; pinched by 0.1 it gives
                // 50.
                height = Math.Max(Math.Min(height, imageDisplayRect.Height), MinBlurSize);

                RectangularBlurArea.Height = height;
                top = centerY - height / 2;
            }

            // Keeps the whole band inside the image vertically. Example: Y=100, Height=600, band
            // 200 gives top in [100, 500].
            top = Math.Min(Math.Max(imageDisplayRect.Y, top), imageDisplayRect.Height + imageDisplayRect.Y - height);

            Canvas.SetTop(RectangularBlurArea, top);
        }

        private void MoveCircularArea(ManipulationDeltaEventArgs e, Windows.Foundation.Rect imageDisplayRect)
        {
            var left = Canvas.GetLeft(CircularBlurArea);
            var top = Canvas.GetTop(CircularBlurArea);
            var radius = CircularBlurArea.ActualWidth / 2;

            var centerX = left + radius;
            var centerY = top + radius;

            left += e.DeltaManipulation.Translation.X;
            top += e.DeltaManipulation.Translation.Y;

            if (e.PinchManipulation != null)
            {
                var newDiameter = radius * e.PinchManipulation.DeltaScale * 2;
                // The diameter cap is the image's larger side, so on a non-square image the circle
                // can be wider or taller than the image.
                newDiameter = Math.Min(Math.Max(MinBlurSize, newDiameter), Math.Max(imageDisplayRect.Width, imageDisplayRect.Height));
                radius = newDiameter / 2;

                left = centerX - radius;
                top = centerY - radius;

                CircularBlurArea.Height = newDiameter;
                CircularBlurArea.Width = newDiameter;
            }

            // The circle's centre, not its edge, is kept inside the image, so up to half the
            // circle can hang outside. Example: X=0, Width=480, radius 100 gives left in [-100,
            // 380].
            left = Math.Min(Math.Max(-radius + imageDisplayRect.X, left), imageDisplayRect.Width + imageDisplayRect.X - radius);
            top = Math.Min(Math.Max(-radius + imageDisplayRect.Y, top), imageDisplayRect.Height + imageDisplayRect.Y - radius);
            Canvas.SetLeft(CircularBlurArea, left);
            Canvas.SetTop(CircularBlurArea, top);
        }

        #endregion

        #region Visibility & Animations
        
        private void OnBlurAreaAnimationTimerTick(object sender, EventArgs e)
        {
            // One-shot timer: stopped here and only restarted by another gesture or view model
            // event.
            _blurAreaAnimationTimer.Stop();
            CollapseBlurAreaAnimation();
        }

        private void ShowBlurArea()
        {
            switch (BlurViewModel.SelectedBlur)
            {
                case BlurEffectType.RadialBlur:
                    CircularBlurArea.Visibility = Visibility.Visible;
                    CircularBlurArea.Opacity = 1;
                    break;

                case BlurEffectType.LinearBlur:
                    RectangularBlurArea.Visibility = Visibility.Visible;
                    RectangularBlurArea.Opacity = 1;
                    break;
            }
        }

        private void CollapseBlurAreaAnimation()
        {
            if (CircularBlurArea.Visibility == Visibility.Visible)
            {
                // The outlines are tested independently, so any that are visible fade together;
                // each storyboard's Completed collapses both.
                CircularAnimation.Begin();
            }

            if (RectangularBlurArea.Visibility == Visibility.Visible)
            {
                RectangularAnimation.Begin();
            }
        }

        private void AnimationCompleted(object sender, EventArgs e)
        {
            // Collapsing both leaves the opacity at 0 from the animation. ShowBlurArea resets it
            // to 1 before the next show.
            CircularBlurArea.Visibility = Visibility.Collapsed;
            RectangularBlurArea.Visibility = Visibility.Collapsed;
        }

        #endregion

        private void SetLayoutRootDimension(PageOrientation orientation)
        {
            if (orientation == PageOrientation.LandscapeRight)
            {
                // Width and height are swapped from the host content, whose size is reported in
                // portrait terms.
                Height = Application.Current.Host.Content.ActualWidth;
                Width = Application.Current.Host.Content.ActualHeight;
            }
            else
            {
                // NaN clears the explicit size so the control falls back to stretching.
                Height = double.NaN;
                Width = double.NaN;
            }
        }
    }
}
