using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel;
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lumia.CreativeStudio.Components.Controls
{
    public partial class BlurToolsControl : RotatingControlBase
    {
        #region Properties

        private BlurViewModel BlurViewModel { get; set; }

        #endregion

        public BlurToolsControl()
        {
            InitializeComponent();

            // BlurViewModel is still null at this point; OnLoaded tries again if DataContext is
            // still empty.
            DataContext = BlurViewModel;

            SetRotationElementsAndContainers();

            Loaded += OnLoaded;

            // Both sliders follow the localized text direction, so right-to-left languages flip
            // the slider direction. Enum.Parse throws if the resource string is not a
            // FlowDirection name.
            BlurSliderVertical.FlowDirection = (System.Windows.FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
            BlurSliderHorizontal.FlowDirection = (System.Windows.FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);

            ShowPortrait = ShowBlurOnPortrait;
            ShowLandscapeLeft = ShowBlurOnLandscapeLeft;
            ShowLandscapeRight = ShowBlurOnLandscapeRight;
            HidePortrait = HideBlurOnPortrait;
            HideLandscapeLeft = HideBlurOnLandscapeLeft;
            HideLandscapeRight = HideBlurOnLandscapeRight;

            // The button row starts collapsed until the base class runs one of the Show
            // storyboards.
            HideBlurOnPortrait.Begin();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (DataContext == null)
            {
                DataContext = BlurViewModel;
            }
        }


        public void Activate()
        {
            // Subscribes before BlurViewModel.Activate so any state change raised during
            // activation already reaches the slider logic.
            BlurViewModel.BlurStateChanged += BlurStateChanged;

            BlurViewModel.Activate();

            // Sets both toggles from the model, so neither is checked when the selected blur is
            // neither type.
            RadialBtn.IsChecked = BlurViewModel.SelectedBlur == BlurEffectType.RadialBlur;
            TiltBtn.IsChecked = BlurViewModel.SelectedBlur == BlurEffectType.LinearBlur;
        }

        public void Deactivate()
        {
            BlurViewModel.Deactivate();
            BlurViewModel.BlurStateChanged -= BlurStateChanged;
        }

        public void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            ChangeOrientation(e.Orientation);
        }

        #region Rotation

        public override void ChangeOrientation(PageOrientation pageOrientation)
        {
            SetSliderVisuals(pageOrientation);
            base.ChangeOrientation(pageOrientation);
        }

        private void SetSliderVisuals(PageOrientation pageOrientation)
        {
            switch (pageOrientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeRight:
                case PageOrientation.LandscapeLeft:
                    // Swaps only a slider that is already shown, so rotating never brings up a
                    // slider while the blur state hides it.
                    if (BlurSliderHorizontal.Visibility == Visibility.Visible)
                    {
                        BlurSliderVertical.Visibility = Visibility.Visible;
                        BlurSliderHorizontal.Visibility = Visibility.Collapsed;
                    }

                    break;

                default:
                    if (BlurSliderVertical.Visibility == Visibility.Visible)
                    {
                        BlurSliderHorizontal.Visibility = Visibility.Visible;
                        BlurSliderVertical.Visibility = Visibility.Collapsed;
                    }

                    break;
            }
        }

        #endregion

        #region Blur

        private void ToggleBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Checking one toggle unchecks the others, so at most one blur shape looks selected.
            // Unchecking does not call this handler.
            if (sender != RadialBtn)
            {
                RadialBtn.IsChecked = false;
            }

            if (sender != TiltBtn)
            {
                TiltBtn.IsChecked = false;
            }
        }


        private void Slider_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            BlurViewModel.ShowSliderValue = true;
           VisualStateManager.GoToState(this, "SliderAction", true);
        }

        private void Slider_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
           VisualStateManager.GoToState(this, "SliderActionCompleted", true);

            // The blur level is pushed to the model once, when the drag ends, not on every slider
            // move.
            BlurViewModel.UpdateBlurLevel();
            BlurViewModel.ShowSliderValue = false;
        }

        private void OnSlider_DoubleTap(object sender, GestureEventArgs e)
        {
            BlurViewModel.ResetSliderValueVisibly();
        }

        private void BlurStateBtn_OnClick(object sender, RoutedEventArgs e)
        {
            BlurViewModel.SetToNextBlurState();
        }

        #endregion

        #region General

        private void SetRotationElementsAndContainers()
        {
            RotationElements = new List<UIElement>
            {
                TiltBtn,
                RadialBtn,
                BlurStateBtn
            };
            RotationContainers = new List<UIElement>
            {
                TiltBtnOrientationWrap,
                RadialBtnOrientationWrap,
                BlurStateBtnOrientationWrap
            };
        }

        #endregion

        #region Visibility

        private void BlurStateChanged(object sender, EventArgs e)
        {
            // The slider is shown only in the Horizontal blur state; every other state hides it.
            if (BlurViewModel.BlurState == BlurToggle.Manual)
            {
                EnableSlider();
            }
            else
            {
                DisableSlider();
            }
        }

        private void EnableSlider()
        {
            if (BlurViewModel.BlurState == BlurToggle.Manual)
            {
                switch (CurrentOrientation)
                {
                    case PageOrientation.Landscape:
                    case PageOrientation.LandscapeLeft:
                    case PageOrientation.LandscapeRight:
                        StoryboardShowVerticalSlider.Begin();
                        break;

                    default:
                        StoryboardShowHorizontalSlider.Begin();
                        break;
                }
            }
        }

        private void DisableSlider()
        {
            // Only one slider is visible at a time, so hiding the first visible one is enough.
            if (BlurSliderHorizontal.Visibility == Visibility.Visible)
            {
                StoryboardHideHorizontalSlider.Begin();
            }
            else if (BlurSliderVertical.Visibility == Visibility.Visible)
            {
                StoryboardHideVerticalSlider.Begin();
            }
        }


        #endregion

        private void TiltBtn_OnClick(object sender, RoutedEventArgs e)
        {
            BlurViewModel.OnBlurSelection(BlurEffectType.LinearBlur);
        }

        private void RadialBtn_OnClick(object sender, RoutedEventArgs e)
        {
            BlurViewModel.OnBlurSelection(BlurEffectType.RadialBlur);
        }
    }
}
