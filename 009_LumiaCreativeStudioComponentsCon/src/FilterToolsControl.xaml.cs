using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Microsoft.Phone.Controls;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class FilterToolsControl : RotatingControlBase
    {
        private FiltersViewModel FiltersViewModel { get; set; }

        private const double InverseNinetyDegreesRotation = -90;
        private const double NinetyDegreesRotation = 90;
        private readonly TimeSpan _transitionKeyTimeOne;

        private readonly ExponentialEase _transitionAnimationEasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseInOut };
        private readonly Dictionary<EffectType, IconToggleButton> _buttons;
        private Storyboard _storyboardTransitionAnimation;
        private DoubleAnimationUsingKeyFrames _btnTranslateYAnimation;
        private DoubleAnimationUsingKeyFrames _btnTranslateXAnimation;
        private DoubleAnimationUsingKeyFrames _btnOrientationKeyFrameAnimation;
        private double _scrollViewerMaxOffset;
        private double _invertedOffset;
        private double _offset;
        private double _buttonTransitionTargetAngle;

        public FilterToolsControl()
        {
            InitializeComponent();
            DataContext = FiltersViewModel;
            SetRotationElementsAndContainers();
            Loaded += OnFilterToolsControlLoaded;
            _transitionKeyTimeOne = TimeSpan.FromMilliseconds(250);
            ShowPortrait = ShowFilterOnPortrait;
            ShowLandscapeLeft = ShowFilterOnLandscapeLeft;
            ShowLandscapeRight = ShowFilterOnLandscapeRight;
            HidePortrait = HideFilterOnPortrait;
            HideLandscapeLeft = HideFilterOnLandscapeLeft;
            HideLandscapeRight = HideFilterOnLandscapeRight;
            // Starts in the hidden portrait state until a Show storyboard is played.
            HideFilterOnPortrait.Begin();
            ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedStoreOffset;

            // Maps effects to buttons for both lookup directions. Each effect and each button must
            // appear exactly once.
            _buttons = new Dictionary<EffectType, IconToggleButton>
            {
                { EffectType.NoEffect, OriginalBtn },
                { EffectType.OpalEffect, OpalBtn },
                { EffectType.VividEffect, VividBtn },
                { EffectType.SunsetEffect, SunsetBtn },
                { EffectType.IndoorEffect, IndoorBtn },
                { EffectType.SeashellEffect, SeashellBtn },
                { EffectType.NightlifeEffect, NightlifeBtn },
                { EffectType.RetrotoneEffect, RetroToneBtn },
                { EffectType.RetroCoolEffect, RetroCoolBtn },
                { EffectType.WarmCaressEffect, WarmCaressBtn },
                { EffectType.BlackAndWhiteEffect, BlackAndWhiteBtn },
                { EffectType.BlackWhiteStrongEffect, BlackWhiteStrongBtn },
                { EffectType.BlackWhiteAntiqueEffect, BlackWhiteAntiqueBtn }
            };
        }

        public void Activate()
        {
            SetButtonCheckedStates(FiltersViewModel.EffectType);
        }

        /// <summary>
        /// Loaded can fire again on each navigation back to the page, so the offset bound and the
        /// saved position are recomputed each time.
        /// </summary>
        private void OnFilterToolsControlLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // If Binding is set in code (as in our case), Page navigation more than once will crash,
            // we need to check if we have a DataContext. 
            if (DataContext == null)
            {
                DataContext = FiltersViewModel;
            }

            // Must run before StoreOffset, which derives _invertedOffset from this maximum.
            CalculateScrollViewerMaxOffset();
            StoreOffset();
        }

        private void CalculateScrollViewerMaxOffset()
        {
            const int padding = 12;
            const int buttonWidth = 110;
            const int margin = 5;

            // Full content width of the button row minus the screen width gives the furthest
            // scroll position. With the 13 columns in the XAML: 12 + 13 × (110 + 5) − 5 = 1502; on
            // a 480-wide screen that leaves 1022. The constants must match the Width and Margin
            // values in the XAML, and the last column has no right margin, hence the − 5.
            int maxOffset = padding + ButtonsContainer.Children.Count * (buttonWidth + margin) - margin;
            _scrollViewerMaxOffset = maxOffset - Application.Current.Host.Content.ActualWidth;
        }

        /// <summary>
        /// The view model settles the effect first, and its EffectType then drives the checked
        /// state, which may differ from the button that was tapped.
        /// </summary>
        private void EffectBtn_OnClick(object sender, RoutedEventArgs e)
        {
            FiltersViewModel.OnEffectSelection(GetEffectTypeForButton(sender));
            SetButtonCheckedStates(FiltersViewModel.EffectType);
        }

        /// <summary>
        /// Checking the chosen button and then clearing all the others leaves exactly one button
        /// checked, even if the toggle had unchecked itself on tap.
        /// </summary>
        private void SetButtonCheckedStates(EffectType effectType)
        {
            IconToggleButton btn = GetButtonForEffectType(effectType);
            btn.IsChecked = true;
            UncheckOtherButtons(effectType);
        }

        private EffectType GetEffectTypeForButton(object sender)
        {
            // First throws InvalidOperationException when the sender is not in _buttons. Every
            // button wired to EffectBtn_OnClick needs an entry there.
            return _buttons.First(kvp => kvp.Value == sender).Key;
        }

        private IconToggleButton GetButtonForEffectType(EffectType effectType)
        {
            // Throws if an effect type has no button in _buttons.
            return _buttons.First(kvp => kvp.Key == effectType).Value;
        }

        private void UncheckOtherButtons(EffectType effectType)
        {
            _buttons.ForEach(kvp =>
                             {
                                 if (kvp.Key != effectType)
                                 {
                                     kvp.Value.IsChecked = false;
                                 }
                             });
        }

        public void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ChangeOrientation(e.Orientation);
        }

        protected override void UpdateOrientation(PageOrientation pageOrientation)
        {
            SetAlignmentAndRenderTransform(pageOrientation);
            // Touch is blocked only while the transforms and storyboards are being reset in this
            // method. It is turned back on at the end.
            SetScrollViewerInteractionMode(false);
            FiltersViewModel.AppPageOrientation = pageOrientation;
            _storyboardTransitionAnimation.Stop();
            StoryboardOrientation.Pause();
            // Layout passes during the rotation would report a reset or partial offset and
            // overwrite the saved one. Storing is switched off here and only turned back on by the
            // ScrollTo*Position helpers once the position has been restored.
            ScrollViewer.LayoutUpdated -= ScrollViewerOnLayoutUpdatedStoreOffset;
            // Runs while CurrentOrientation still holds the old orientation, so the saved offset
            // is written back along the axis the row is leaving.
            StopScrollViewerTransition();

            double btnWrapElementOrientationAnimationTo = 0;
            switch (pageOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    // Each Completed handler removes itself, so it runs once per orientation
                    // change and never stacks across repeated rotations.
                    LandscapeLeft.Storyboard.Completed += LandscapeLeftStoryboardCompleted;
                    VisualStateManager.GoToState(this, LandscapeLeft.Name, true);
                    _buttonTransitionTargetAngle = NinetyDegreesRotation;
                    btnWrapElementOrientationAnimationTo = InverseNinetyDegreesRotation;
                    break;
                case PageOrientation.LandscapeRight:
                    LandscapeRight.Storyboard.Completed += LandscapeRightStoryboardCompleted;
                    VisualStateManager.GoToState(this, LandscapeRight.Name, true);
                    _buttonTransitionTargetAngle = InverseNinetyDegreesRotation;
                    btnWrapElementOrientationAnimationTo = NinetyDegreesRotation;
                    break;
                default:
                    Portrait.Storyboard.Completed += PortraitStoryboardCompleted;
                    VisualStateManager.GoToState(this, Portrait.Name, true);
                    // CurrentOrientation is still the previous orientation here. The button turn
                    // direction for the return to portrait depends on which landscape side it
                    // comes from.
                    switch (CurrentOrientation)
                    {
                        case PageOrientation.Landscape:
                        case PageOrientation.LandscapeLeft:
                            _buttonTransitionTargetAngle = InverseNinetyDegreesRotation;
                            btnWrapElementOrientationAnimationTo = NinetyDegreesRotation;
                            break;
                        case PageOrientation.LandscapeRight:
                            _buttonTransitionTargetAngle = NinetyDegreesRotation;
                            btnWrapElementOrientationAnimationTo = InverseNinetyDegreesRotation;
                            break;
                    }

                    break;
            }

            // Must stay after the switch, which reads the previous value, and before the Completed
            // handlers, which build animations and restore scroll for the new orientation.
            CurrentOrientation = pageOrientation;
            // The wrapper is turned opposite to the buttons' target angle, so the row rotates with
            // the page while each icon stays upright.
            BtnWrapElementOrientationAnimation.To = btnWrapElementOrientationAnimationTo;
            // Reapplied on every change because GetTransitionDuration may return a different value
            // each time.
            _btnTranslateXAnimation.Duration = GetTransitionDuration();
            _btnOrientationKeyFrameAnimation.Duration = GetTransitionDuration();
            _btnTranslateYAnimation.Duration = GetTransitionDuration();
            StoryboardOrientation.Begin();
            SetScrollViewerInteractionMode(true);
        }

        private void SetScrollViewerInteractionMode(bool isHitTestVisible)
        {
            // Changing IsHitTestVisible instead of IsEnabled because there is a bug in Windows Phone 7.1 
            // which sets the ScrollViewer's Offset properties to 0 if IsEnabled property is changed.
            ScrollViewer.IsHitTestVisible = isHitTestVisible;
        }

        private void StopScrollViewerTransition()
        {
            switch (CurrentOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    ScrollViewer.ScrollToVerticalOffset(_invertedOffset);
                    break;
                case PageOrientation.LandscapeRight:
                    ScrollViewer.ScrollToVerticalOffset(_offset);
                    break;
                default:
                    ScrollViewer.ScrollToHorizontalOffset(_offset);
                    break;
            }
        }

        private void PortraitStoryboardCompleted(object sender, EventArgs e)
        {
            Portrait.Storyboard.Completed -= PortraitStoryboardCompleted;
            CreateTransitionAnimation();
            _storyboardTransitionAnimation.Begin();
            ScrollToHorizontalPosition();
        }

        private void LandscapeRightStoryboardCompleted(object sender, EventArgs e)
        {
            LandscapeRight.Storyboard.Completed -= LandscapeRightStoryboardCompleted;
            CreateTransitionAnimation();
            _storyboardTransitionAnimation.Begin();
            ScrollToVerticalPosition();
        }

        private void LandscapeLeftStoryboardCompleted(object sender, EventArgs e)
        {
            LandscapeLeft.Storyboard.Completed -= LandscapeLeftStoryboardCompleted;
            CreateTransitionAnimation();
            _storyboardTransitionAnimation.Begin();
            ScrollToVerticalPosition();
        }

        /// <summary>
        /// Runs once: it unhooks itself, applies the offset after layout, then resumes offset
        /// tracking.
        /// </summary>
        private void ScrollViewerOnLayoutUpdatedScrollToHorizontalPosition(object sender, EventArgs e)
        {
            ScrollViewer.LayoutUpdated -= ScrollViewerOnLayoutUpdatedScrollToHorizontalPosition;
            ScrollViewer.ScrollToHorizontalOffset(_offset);
            ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedStoreOffset;
        }

        /// <summary>
        /// Unhooks itself before retrying, so a retry that fails again subscribes a single fresh
        /// handler rather than piling them up.
        /// </summary>
        private void ScrollViewerOnLayoutUpdatedScrollToVerticalPosition(object sender, EventArgs eventArgs)
        {
            ScrollViewer.LayoutUpdated -= ScrollViewerOnLayoutUpdatedScrollToVerticalPosition;
            ScrollToVerticalPosition();
        }

        protected override void CreateOrientationAnimation()
        {
            StoryboardOrientation = new Storyboard();
            _storyboardTransitionAnimation = new Storyboard();

            var btnWrapElementRotateTransform = new RotateTransform { Angle = 0 };
            var btnWrapElementCompositeTransform = new CompositeTransform();
            SetTransformsToElements(RotationElements, RotationContainers, btnWrapElementRotateTransform, btnWrapElementCompositeTransform);
            BtnWrapElementOrientationAnimation = new DoubleAnimation();
            Storyboard.SetTarget(BtnWrapElementOrientationAnimation, btnWrapElementCompositeTransform);
            Storyboard.SetTargetProperty(BtnWrapElementOrientationAnimation, new PropertyPath(CompositeTransform.RotationProperty));
            // Zero duration makes the wrapper jump to its new angle at once. Only the button
            // keyframe storyboard is seen to animate.
            BtnWrapElementOrientationAnimation.Duration = TimeSpan.FromSeconds(0);
            StoryboardOrientation.Children.Add(BtnWrapElementOrientationAnimation);

            _btnOrientationKeyFrameAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(_btnOrientationKeyFrameAnimation, btnWrapElementRotateTransform);
            Storyboard.SetTargetProperty(_btnOrientationKeyFrameAnimation, new PropertyPath(RotateTransform.AngleProperty));
            _storyboardTransitionAnimation.Children.Add(_btnOrientationKeyFrameAnimation);

            _btnTranslateYAnimation = new DoubleAnimationUsingKeyFrames();

            Storyboard.SetTarget(_btnTranslateYAnimation, btnWrapElementCompositeTransform);
            Storyboard.SetTargetProperty(_btnTranslateYAnimation, new PropertyPath(CompositeTransform.TranslateYProperty));
            _storyboardTransitionAnimation.Children.Add(_btnTranslateYAnimation);

            _btnTranslateXAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(_btnTranslateXAnimation, btnWrapElementCompositeTransform);
            Storyboard.SetTargetProperty(_btnTranslateXAnimation, new PropertyPath(CompositeTransform.TranslateXProperty));
            _storyboardTransitionAnimation.Children.Add(_btnTranslateXAnimation);
        }

        private void ScrollViewerOnLayoutUpdatedStoreOffset(object sender, EventArgs eventArgs)
        {
            StoreOffset();
        }

        /// <summary>
        /// Records the current scroll position in both directions, so any orientation can restore
        /// it. This relies on CurrentOrientation still describing the layout the ScrollViewer is
        /// in.
        /// </summary>
        private void StoreOffset()
        {
            switch (CurrentOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    _invertedOffset = ScrollViewer.VerticalOffset;
                    // In landscape left the row runs reversed along the vertical axis. _offset
                    // always holds the position measured in portrait direction, and
                    // _invertedOffset holds its mirror. With a max of 1022 and a vertical offset
                    // of 200, _offset is 822.
                    _offset = _scrollViewerMaxOffset - _invertedOffset;
                    break;
                case PageOrientation.LandscapeRight:
                    _offset = ScrollViewer.VerticalOffset;
                    _invertedOffset = _scrollViewerMaxOffset - _offset;
                    break;
                default:
                    _offset = ScrollViewer.HorizontalOffset;
                    _invertedOffset = _scrollViewerMaxOffset - _offset;
                    break;
            }
        }

        /// <summary>
        /// Keyframes are rebuilt for each rotation from _buttonTransitionTargetAngle and
        /// CurrentOrientation. UpdateOrientation must set both before the state storyboard
        /// completes.
        /// </summary>
        private void CreateTransitionAnimation()
        {
            // The controls move a bit on fast orientation changes without this cleanup.
            ClearTransitionAnimationKeyFrames();

            _btnOrientationKeyFrameAnimation.KeyFrames.Add(new DiscreteDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne()),
                Value = _buttonTransitionTargetAngle
            });

            switch (CurrentOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                    CreateLandscapeLeftTransitionAnimation();
                    break;
                case PageOrientation.LandscapeRight:
                    CreateLandscapeRightTransitionAnimation();
                    break;
                default:
                    CreatePortraitTransitionAnimation();
                    break;
            }
        }

        private void CreateLandscapeLeftTransitionAnimation()
        {
            _btnTranslateYAnimation.KeyFrames.Add(new DiscreteDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne()),
                Value = 0,
            });
            _btnTranslateXAnimation.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne()),
                Value = 120,
                EasingFunction = _transitionAnimationEasingFunction
            });
            _btnTranslateXAnimation.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionDuration()),
                Value = 0,
                EasingFunction = _transitionAnimationEasingFunction
            });
        }

        private void CreateLandscapeRightTransitionAnimation()
        {
            _btnTranslateYAnimation.KeyFrames.Add(new DiscreteDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne()),
                Value = 0,
            });
            _btnTranslateXAnimation.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne()),
                Value = -120,
                EasingFunction = _transitionAnimationEasingFunction
            });
            _btnTranslateXAnimation.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionDuration()),
                Value = 0,
                EasingFunction = _transitionAnimationEasingFunction
            });
        }

        private void CreatePortraitTransitionAnimation()
        {
            _btnTranslateXAnimation.KeyFrames.Add(new DiscreteDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne()),
                Value = 0,
            });
            _btnTranslateYAnimation.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionKeyTimeOne()),
                Value = 120,
                EasingFunction = _transitionAnimationEasingFunction
            });
            _btnTranslateYAnimation.KeyFrames.Add(new EasingDoubleKeyFrame
            {
                KeyTime = KeyTime.FromTimeSpan(GetTransitionDuration()),
                Value = 0,
                EasingFunction = _transitionAnimationEasingFunction
            });
        }

        /// <summary>
        /// When the control is hidden, keyframes get a zero key time, so an off-screen rotation
        /// snaps straight to the final state instead of playing.
        /// </summary>
        private TimeSpan GetTransitionKeyTimeOne()
        {
            if (!IsVisible)
            {
                return TimeSpan.FromSeconds(0);
            }
            return _transitionKeyTimeOne;
        }

        private void ClearTransitionAnimationKeyFrames()
        {
            _storyboardTransitionAnimation.Stop();
            _btnOrientationKeyFrameAnimation.KeyFrames.Clear();
            _btnTranslateXAnimation.KeyFrames.Clear();
            _btnTranslateYAnimation.KeyFrames.Clear();
        }

        /// <summary>
        /// ScrollToHorizontalOffset can be ignored if the new layout has not been measured yet. In
        /// that case the scroll is retried on the next LayoutUpdated. Storing resumes only once the
        /// offset has stuck, so a reset value is never saved.
        /// </summary>
        private void ScrollToHorizontalPosition()
        {
            ScrollViewer.ScrollToHorizontalOffset(_offset);
            if (ScrollViewer.HorizontalOffset != _offset)
            {
                ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedScrollToHorizontalPosition;
            }
            else
            {
                ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedStoreOffset;
            }
        }

        /// <summary>
        /// Same retry pattern for the vertical axis. In landscape left the reversed offset is used
        /// to match how StoreOffset recorded it.
        /// </summary>
        private void ScrollToVerticalPosition()
        {
            double offset = CurrentOrientation == PageOrientation.LandscapeLeft || CurrentOrientation == PageOrientation.Landscape ? _invertedOffset : _offset;
            ScrollViewer.ScrollToVerticalOffset(offset);
            if (ScrollViewer.VerticalOffset != offset)
            {
                ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedScrollToVerticalPosition;
            }
            else
            {
                ScrollViewer.LayoutUpdated += ScrollViewerOnLayoutUpdatedStoreOffset;
            }
        }

        /// <summary>
        /// These lists are passed to SetTransformsToElements in CreateOrientationAnimation. The two
        /// lists pair up item by item, so each button must sit at the same index as its wrapper.
        /// The order does not need to match the column order in the XAML.
        /// </summary>
        private void SetRotationElementsAndContainers()
        {
            RotationElements = new List<UIElement>
            {
                OriginalBtn,
                VividBtn,
                RetroToneBtn,
                SunsetBtn,
                IndoorBtn,
                BlackAndWhiteBtn,
                WarmCaressBtn,
                RetroCoolBtn,
                BlackWhiteStrongBtn,
                BlackWhiteAntiqueBtn,
                NightlifeBtn,
                OpalBtn,
                SeashellBtn,
            };
            RotationContainers = new List<UIElement>
            {
                OriginalBtnOrientationWrap,
                VividBtnOrientationWrap,
                RetroToneBtnOrientationWrap,
                SunsetBtnOrientationWrap,
                IndoorBtnOrientationWrap,
                BlackAndWhiteBtnOrientationWrap,
                WarmCaressBtnOrientationWrap,
                RetroCoolBtnOrientationWrap,
                BlackWhiteStrongBtnOrientationWrap,
                BlackWhiteAntiqueBtnOrientationWrap,
                NightlifeBtnOrientationWrap,
                OpalBtnOrientationWrap,
                SeashellBtnOrientationWrap,
            };
        }
    }
}
