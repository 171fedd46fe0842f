using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace Lumia.CreativeStudio.Components.Controls
{
    /// <summary>
    /// Panel whose buttons counter-rotate with the phone; orientation changes arriving before
    /// Loaded are stored and applied once the animations exist.
    /// </summary>
    public class RotatingControlBase : ControlBase
    {
        private readonly TimeSpan _transitionDuration;
        private DoubleAnimation _btnOrientationAnimation;
        protected DoubleAnimation BtnWrapElementOrientationAnimation;
        protected Storyboard StoryboardOrientation;

        private bool _controlIsLoaded;
        private bool _updateOrientationWhenControlIsLoaded;

        protected List<UIElement> RotationElements { get; set; }
        protected List<UIElement> RotationContainers { get; set; }

        protected RotatingControlBase()
        {
            Loaded += RotatingControlBase_Loaded;
            this._transitionDuration = TimeSpan.FromMilliseconds(500);
        }

        private void RotatingControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the tree, so the handler detaches
            // itself to build the animations only once.
            Loaded -= RotatingControlBase_Loaded;
            CreateOrientationAnimation();

            _controlIsLoaded = true;
            // Only the last orientation requested before loading is applied, from
            // CurrentOrientation.
            if(_updateOrientationWhenControlIsLoaded)
            {
                UpdateOrientation(CurrentOrientation);
            }
        }
        
        /// <summary>
        /// RotationElements and RotationContainers must be set before Loaded; null lists make
        /// SetTransformsToElements throw.
        /// </summary>
        protected virtual void CreateOrientationAnimation()
        {
                StoryboardOrientation = new Storyboard();

                var compositeTransform = new CompositeTransform();
                var rotateTransform = new RotateTransform { Angle = 0 };

                // All elements share one RotateTransform and all containers one
                // CompositeTransform, so a single animation turns every one of them together.
                SetTransformsToElements(RotationElements, RotationContainers, rotateTransform, compositeTransform);
                
                BtnWrapElementOrientationAnimation = new DoubleAnimation();

                Storyboard.SetTarget(BtnWrapElementOrientationAnimation, compositeTransform);
                Storyboard.SetTargetProperty(BtnWrapElementOrientationAnimation, new PropertyPath(CompositeTransform.RotationProperty));
                // Containers snap to the new angle at once; only the buttons ease over the
                // transition duration.
                BtnWrapElementOrientationAnimation.Duration = TimeSpan.FromSeconds(0);
                StoryboardOrientation.Children.Add(BtnWrapElementOrientationAnimation);
                    

                _btnOrientationAnimation = new DoubleAnimation();
                Storyboard.SetTarget(_btnOrientationAnimation, rotateTransform);
                Storyboard.SetTargetProperty(_btnOrientationAnimation, new PropertyPath(RotateTransform.AngleProperty));
                
                var easingFunction = new ExponentialEase { EasingMode = EasingMode.EaseInOut };
                _btnOrientationAnimation.EasingFunction = easingFunction;

                StoryboardOrientation.Children.Add(_btnOrientationAnimation);

                
        }

        public virtual void ChangeOrientation(PageOrientation pageOrientation)
        {
            // Before Loaded StoryboardOrientation is still null, so the change is deferred instead
            // of applied.
            if (_controlIsLoaded)
            {
                UpdateOrientation(pageOrientation);
            }
            else
            {
                _updateOrientationWhenControlIsLoaded = true;
                CurrentOrientation = pageOrientation;
            }
        }

        protected void SetAlignmentAndRenderTransform(PageOrientation orientation)
        {
            switch (orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    HorizontalAlignment = HorizontalAlignment.Right;
                    VerticalAlignment = VerticalAlignment.Center;
                    // The translate of 1 or -1 points toward the screen edge the panel is aligned
                    // to in that orientation.
                    RenderTransform = new CompositeTransform { TranslateX = 1 };
                    break;
                case PageOrientation.LandscapeRight:
                    HorizontalAlignment = HorizontalAlignment.Left;
                    VerticalAlignment = VerticalAlignment.Center;
                    RenderTransform = new CompositeTransform { TranslateX = -1 };
                    break;
                default:
                    HorizontalAlignment = HorizontalAlignment.Center;
                    VerticalAlignment = VerticalAlignment.Bottom;
                    RenderTransform = new CompositeTransform { TranslateY = 1 };
                    break;
            }
        }

        protected virtual void UpdateOrientation(PageOrientation pageOrientation)
        {
            // Pausing holds a running rotation at its current angle so the new one starts from
            // there rather than jumping.
            StoryboardOrientation.Pause();
            SetAlignmentAndRenderTransform(pageOrientation);
            
            double angle;
            double angleFromTransform;

            switch (pageOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    // State transitions are animated only while the panel is visible; a hidden
                    // panel jumps straight to the state.
                    VisualStateManager.GoToState(this, "LandscapeLeft", this.IsVisible);
                    angle = 90;
                    // The container turns opposite to the buttons, e.g. buttons +90 and container
                    // -90 in LandscapeLeft.
                    angleFromTransform = -90;
                    break;
                case PageOrientation.LandscapeRight:
                    VisualStateManager.GoToState(this, "LandscapeRight", this.IsVisible);
                    angle = -90;
                    angleFromTransform = 90;
                    break;
                default:
                    VisualStateManager.GoToState(this, "Portrait", this.IsVisible);
                    angle = 0;
                    angleFromTransform = 0;
                    break;
            }
            
            this.CurrentOrientation = pageOrientation;
            _btnOrientationAnimation.To = angle;
            // Zero while hidden, so the buttons are already upright when the panel next appears.
            _btnOrientationAnimation.Duration = this.GetTransitionDuration();

            BtnWrapElementOrientationAnimation.To = angleFromTransform;

            StoryboardOrientation.Begin();
        }

        protected static void SetTransformsToElements(List<UIElement> rotationElements, List<UIElement> containers, RotateTransform rotateTransform, CompositeTransform compositeTransform)
        {
            rotationElements.ForEach(element =>
            {
                element.RenderTransform = rotateTransform;
                // Origin 0.5,0.5 turns each element about its centre rather than its top-left
                // corner.
                element.RenderTransformOrigin = new Point(0.5, 0.5);
            });

            containers.ForEach(container =>
            {
                container.RenderTransform = compositeTransform;
                container.RenderTransformOrigin = new Point(0.5, 0.5);
            });
        }

        protected TimeSpan GetTransitionDuration()
        {
            // A hidden panel rotates instantly; a visible one takes 500 ms.
            if (!this.IsVisible)
            {
                return TimeSpan.FromSeconds(0);
            }
            return this._transitionDuration;
        }
    }
}
