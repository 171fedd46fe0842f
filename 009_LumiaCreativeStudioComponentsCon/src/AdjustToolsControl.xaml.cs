/*
 * Runs the adjust tool panel of an editing view: it binds to an adjust view model, shows a
 * horizontal or vertical value slider to match page orientation, and swaps between the autofix
 * panel and that slider with orientation-specific storyboards. The constructor hands six show/hide
 * storyboards and two lists of elements and wrappers to the RotatingControlBase base class.
 * Dragging a slider raises AdjustValueSliderVisibility with true and then false, toggles the view
 * model's ShowSliderValue and moves through the SliderAction and SliderActionCompleted visual
 * states. Activate relies on AdjustViewModel already being set.
 */
using Lumia.CreativeStudio.ViewModel;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Input;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class AdjustToolsControl : RotatingControlBase
    {
        public AdjustToolsControl()
        {
            InitializeComponent();

            // AdjustViewModel is filled by the container in the base constructor
            // (InjectableUserControl), before this line runs.
            DataContext = AdjustViewModel;
            SetRotationElementsAndContainers();
            Loaded += OnLoaded;
            // The resource string is parsed by enum member name, so it must match a FlowDirection
            // name such as "RightToLeft"; otherwise Enum.Parse throws here and construction fails.
            // Both sliders get the same direction.
            AdjustValueSliderVertical.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), L10n.Resx.AppResources.ResourceFlowDirection);
            AdjustValueSliderHorizontal.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), L10n.Resx.AppResources.ResourceFlowDirection);

            // Bind local and parent storyboards
            ShowPortrait = ShowAdjustOnPortrait;
            ShowLandscapeLeft = ShowAdjustOnLandscapeLeft;
            ShowLandscapeRight = ShowAdjustOnLandscapeRight;

            HidePortrait = HideAdjustOnPortrait;
            HideLandscapeLeft = HideAdjustOnLandscapeLeft;
            HideLandscapeRight = HideAdjustOnLandscapeRight;

            // Starting the portrait hide storyboard right away puts the control in its hidden
            // state before it is first shown.
            HideAdjustOnPortrait.Begin();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Restores the binding if DataContext is null by the time the control loads, without
            // replacing a context that was set in the meantime.
            if (DataContext == null)
            {
                DataContext = AdjustViewModel;
            }
        }

        private AdjustViewModel AdjustViewModel { get; set; }

        /// <summary>
        /// Raised with true when a slider drag starts and with false when it completes.
        /// </summary>
        public event SliderVisibilityStatusDelegate AdjustValueSliderVisibility;
        public delegate void SliderVisibilityStatusDelegate(bool shown);

        public void Activate()
        {
            AdjustViewModel.Activate();
            ToggleAutofixToolVisibility();
        }

        public void OnOrientationChanged(object sender, Microsoft.Phone.Controls.OrientationChangedEventArgs e)
        {
            ChangeOrientation(e.Orientation);
        }

        public override void ChangeOrientation(PageOrientation pageOrientation)
        {
            // The slider swap happens before the base class handles the new orientation.
            SetSliderVisuals(pageOrientation);
            base.ChangeOrientation(pageOrientation);
        }

        private void SetSliderVisuals(Microsoft.Phone.Controls.PageOrientation pageOrientation)
        {
            switch (pageOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    // The swap only happens when the other slider is currently visible. If both
                    // sliders are collapsed because the autofix panel is showing, nothing changes,
                    // so that state survives rotation. Example: in portrait with the horizontal
                    // slider visible, turning to LandscapeLeft makes the vertical slider visible
                    // at opacity 1 and collapses the horizontal one at opacity 0.
                    if (AdjustValueSliderHorizontal.Visibility == Visibility.Visible)
                    {
                        AdjustValueSliderVertical.Visibility = Visibility.Visible;
                        AdjustValueSliderVertical.Opacity = 1;

                        AdjustValueSliderHorizontal.Visibility = Visibility.Collapsed;
                        AdjustValueSliderHorizontal.Opacity = 0;
                    }
                    break;
                default:
                    if (AdjustValueSliderVertical.Visibility == Visibility.Visible)
                    {
                        AdjustValueSliderHorizontal.Visibility = Visibility.Visible;
                        AdjustValueSliderVertical.Opacity = 0;

                        AdjustValueSliderVertical.Visibility = Visibility.Collapsed;
                        AdjustValueSliderHorizontal.Opacity = 1;
                    }
                    break;
            }
        }

        private void AdjustToggleBtn_Click(object sender, RoutedEventArgs e)
        {
            ToggleAutofixToolVisibility();
        }

        private void ToggleAutofixToolVisibility()
        {
            // With no adjustment selected, the autofix panel is shown. Otherwise it is hidden only
            // if it is visible, so switching between adjustments while the slider already shows
            // starts no storyboard.
            if (AdjustViewModel.AllAdjusmentsUnselected)
            {
                ShowAutofixTool();
            }
            else if (AutofixPanel.Visibility == Visibility.Visible)
            {
                HideAutofixTool();
            }
        }

        private void ShowAutofixTool()
        {
            switch (CurrentOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    // In landscape, any running slider-action animation is stopped and the state
                    // jumps to SliderActionCompleted without a transition, so that animation is
                    // not left running when the autofix storyboard starts.
                    SliderAction.Storyboard.Stop();
                    VisualStateManager.GoToState(this, "SliderActionCompleted", false);
                    StoryboardShowAutofixPanelHideSliderOnVertical.Begin();
                    break;
                default:
                    StoryboardShowAutofixPanelHideSliderOnHorizontal.Begin();
                    break;
            }
        }

        private void HideAutofixTool()
        {
            switch (CurrentOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    StoryboardHideAutofixPanelShowSliderOnVertical.Begin();
                    break;
                default:
                    StoryboardHideAutofixPanelShowSliderOnHorizontal.Begin();
                    break;
            }
        }

        private void FireAdjustValueSliderVisibility(bool shown)
        {
            // The null check avoids a NullReferenceException when nothing has subscribed.
            if (AdjustValueSliderVisibility != null)
            {
                AdjustValueSliderVisibility(shown);
            }
        }

        private void AdjustValueSlider_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            FireAdjustValueSliderVisibility(true);
            AdjustViewModel.ShowSliderValue = true;
            VisualStateManager.GoToState(this, "SliderAction", true);
        }

        private void AdjustValueSlider_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // This undoes ManipulationStarted: listeners hear false, the completed visual state is
            // entered and the value display is turned off.
            FireAdjustValueSliderVisibility(false);
            VisualStateManager.GoToState(this, "SliderActionCompleted", true);
            AdjustViewModel.ShowSliderValue = false;
        }

        private void Slider_DoubleTap(object sender, GestureEventArgs e)
        {
            // A double tap leaves the reset to the view model.
            AdjustViewModel.ResetSliderValueVisibly();
        }

        private void SetRotationElementsAndContainers()
        {
            // Both lists are built in the same order, with each element at the same index as its
            // OrientationWrap container in RotationContainers, eleven entries each. A new button
            // or value display needs an entry in both lists at the same position.
            RotationElements = new System.Collections.Generic.List<UIElement>
            {
               AutofixBtn,
               AdjustmentOneBtn,
               AdjustmentTwoBtn,
               AdjustmentThreeBtn,
               AdjustmentFourBtn,
               AdjustmentFiveBtn,

               AdjustmentOneValue,
               AdjustmentTwoValue,
               AdjustmentThreeValue,
               AdjustmentFourValue,
               AdjustmentFiveValue
            };

            RotationContainers = new System.Collections.Generic.List<UIElement>
            {
               AutofixBtnOrientationWrap,
               AdjustmentOneBtnOrientationWrap,
               AdjustmentTwoBtnOrientationWrap,
               AdjustmentThreeBtnOrientationWrap,
               AdjustmentFourBtnOrientationWrap,
               AdjustmentFiveBtnOrientationWrap,

               AdjustmentOneValueOrientationWrap,
               AdjustmentTwoValueOrientationWrap,
               AdjustmentThreeValueOrientationWrap,
               AdjustmentFourValueOrientationWrap,
               AdjustmentFiveValueOrientationWrap
            };
        }
    }
}
