using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class BlurToolsControl : RotatingControlBase
    {
        private Storyboard HideBlurOnPortrait;

        private Storyboard ShowBlurOnPortrait;

        private Storyboard ShowBlurOnLandscapeLeft;

        private Storyboard ShowBlurOnLandscapeRight;

        private Storyboard HideBlurOnLandscapeLeft;

        private Storyboard HideBlurOnLandscapeRight;

        private Storyboard StoryboardShowHorizontalSlider;

        private Storyboard StoryboardHideHorizontalSlider;

        private Storyboard StoryboardShowVerticalSlider;

        private Storyboard StoryboardHideVerticalSlider;

        private Grid LayoutRoot;

        private VisualStateGroup OrientationVisualStateGroup;

        private VisualState Portrait;

        private VisualState LandscapeLeft;

        private VisualState LandscapeRight;

        private VisualStateGroup SliderActionVisualStateGroup;

        private VisualState SliderAction;

        private VisualState SliderActionCompleted;

        private Slider BlurSliderHorizontal;

        private Slider BlurSliderVertical;

        private Grid ButtonsContainer;

        private Grid RadialBtnOrientationWrap;

        private IconToggleButton RadialBtn;

        private Grid TiltBtnOrientationWrap;

        private IconToggleButton TiltBtn;

        private Grid BlurStateBtnOrientationWrap;

        private IconButton BlurStateBtn;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/BlurToolsControl.xaml", UriKind.Relative));
            this.HideBlurOnPortrait = (Storyboard)this.FindName("HideBlurOnPortrait");
            this.ShowBlurOnPortrait = (Storyboard)this.FindName("ShowBlurOnPortrait");
            this.ShowBlurOnLandscapeLeft = (Storyboard)this.FindName("ShowBlurOnLandscapeLeft");
            this.ShowBlurOnLandscapeRight = (Storyboard)this.FindName("ShowBlurOnLandscapeRight");
            this.HideBlurOnLandscapeLeft = (Storyboard)this.FindName("HideBlurOnLandscapeLeft");
            this.HideBlurOnLandscapeRight = (Storyboard)this.FindName("HideBlurOnLandscapeRight");
            this.StoryboardShowHorizontalSlider = (Storyboard)this.FindName("StoryboardShowHorizontalSlider");
            this.StoryboardHideHorizontalSlider = (Storyboard)this.FindName("StoryboardHideHorizontalSlider");
            this.StoryboardShowVerticalSlider = (Storyboard)this.FindName("StoryboardShowVerticalSlider");
            this.StoryboardHideVerticalSlider = (Storyboard)this.FindName("StoryboardHideVerticalSlider");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.OrientationVisualStateGroup = (VisualStateGroup)this.FindName("OrientationVisualStateGroup");
            this.Portrait = (VisualState)this.FindName("Portrait");
            this.LandscapeLeft = (VisualState)this.FindName("LandscapeLeft");
            this.LandscapeRight = (VisualState)this.FindName("LandscapeRight");
            this.SliderActionVisualStateGroup = (VisualStateGroup)this.FindName("SliderActionVisualStateGroup");
            this.SliderAction = (VisualState)this.FindName("SliderAction");
            this.SliderActionCompleted = (VisualState)this.FindName("SliderActionCompleted");
            this.BlurSliderHorizontal = (Slider)this.FindName("BlurSliderHorizontal");
            this.BlurSliderVertical = (Slider)this.FindName("BlurSliderVertical");
            this.ButtonsContainer = (Grid)this.FindName("ButtonsContainer");
            this.RadialBtnOrientationWrap = (Grid)this.FindName("RadialBtnOrientationWrap");
            this.RadialBtn = (IconToggleButton)this.FindName("RadialBtn");
            this.TiltBtnOrientationWrap = (Grid)this.FindName("TiltBtnOrientationWrap");
            this.TiltBtn = (IconToggleButton)this.FindName("TiltBtn");
            this.BlurStateBtnOrientationWrap = (Grid)this.FindName("BlurStateBtnOrientationWrap");
            this.BlurStateBtn = (IconButton)this.FindName("BlurStateBtn");
        }
    }
}
