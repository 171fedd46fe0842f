using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class AdjustToolsControl : RotatingControlBase
    {
        private Storyboard HideAdjustOnPortrait;

        private Storyboard ShowAdjustOnPortrait;

        private Storyboard ShowAdjustOnLandscapeLeft;

        private Storyboard ShowAdjustOnLandscapeRight;

        private Storyboard HideAdjustOnLandscapeLeft;

        private Storyboard HideAdjustOnLandscapeRight;

        private Storyboard StoryboardShowAutofixPanelHideSliderOnHorizontal;

        private Storyboard StoryboardHideAutofixPanelShowSliderOnHorizontal;

        private Storyboard StoryboardShowAutofixPanelHideSliderOnVertical;

        private Storyboard StoryboardHideAutofixPanelShowSliderOnVertical;

        private Grid LayoutRoot;

        private VisualStateGroup OrientationVisualStateGroup;

        private VisualState Portrait;

        private VisualState LandscapeLeft;

        private VisualState LandscapeRight;

        private VisualStateGroup SliderActionVisualStateGroup;

        private VisualState SliderAction;

        private VisualState SliderActionCompleted;

        private Slider AdjustValueSliderHorizontal;

        private Slider AdjustValueSliderVertical;

        private Grid ButtonsContainer;

        private Grid AutofixPanel;

        private Grid AutofixBtnOrientationWrap;

        private IconToggleButton AutofixBtn;

        private Grid AdjustmentOneValueOrientationWrap;

        private TextBlock AdjustmentOneValue;

        private Grid AdjustmentOneBtnOrientationWrap;

        private IconToggleButton AdjustmentOneBtn;

        private Grid AdjustmentTwoValueOrientationWrap;

        private TextBlock AdjustmentTwoValue;

        private Grid AdjustmentTwoBtnOrientationWrap;

        private IconToggleButton AdjustmentTwoBtn;

        private Grid AdjustmentThreeValueOrientationWrap;

        private TextBlock AdjustmentThreeValue;

        private Grid AdjustmentThreeBtnOrientationWrap;

        private IconToggleButton AdjustmentThreeBtn;

        private Grid AdjustmentFourValueOrientationWrap;

        private TextBlock AdjustmentFourValue;

        private Grid AdjustmentFourBtnOrientationWrap;

        private IconToggleButton AdjustmentFourBtn;

        private Grid AdjustmentFiveValueOrientationWrap;

        private TextBlock AdjustmentFiveValue;

        private Grid AdjustmentFiveBtnOrientationWrap;

        private IconToggleButton AdjustmentFiveBtn;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/AdjustToolsControl.xaml", UriKind.Relative));
            this.HideAdjustOnPortrait = (Storyboard)this.FindName("HideAdjustOnPortrait");
            this.ShowAdjustOnPortrait = (Storyboard)this.FindName("ShowAdjustOnPortrait");
            this.ShowAdjustOnLandscapeLeft = (Storyboard)this.FindName("ShowAdjustOnLandscapeLeft");
            this.ShowAdjustOnLandscapeRight = (Storyboard)this.FindName("ShowAdjustOnLandscapeRight");
            this.HideAdjustOnLandscapeLeft = (Storyboard)this.FindName("HideAdjustOnLandscapeLeft");
            this.HideAdjustOnLandscapeRight = (Storyboard)this.FindName("HideAdjustOnLandscapeRight");
            this.StoryboardShowAutofixPanelHideSliderOnHorizontal = (Storyboard)this.FindName("StoryboardShowAutofixPanelHideSliderOnHorizontal");
            this.StoryboardHideAutofixPanelShowSliderOnHorizontal = (Storyboard)this.FindName("StoryboardHideAutofixPanelShowSliderOnHorizontal");
            this.StoryboardShowAutofixPanelHideSliderOnVertical = (Storyboard)this.FindName("StoryboardShowAutofixPanelHideSliderOnVertical");
            this.StoryboardHideAutofixPanelShowSliderOnVertical = (Storyboard)this.FindName("StoryboardHideAutofixPanelShowSliderOnVertical");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.OrientationVisualStateGroup = (VisualStateGroup)this.FindName("OrientationVisualStateGroup");
            this.Portrait = (VisualState)this.FindName("Portrait");
            this.LandscapeLeft = (VisualState)this.FindName("LandscapeLeft");
            this.LandscapeRight = (VisualState)this.FindName("LandscapeRight");
            this.SliderActionVisualStateGroup = (VisualStateGroup)this.FindName("SliderActionVisualStateGroup");
            this.SliderAction = (VisualState)this.FindName("SliderAction");
            this.SliderActionCompleted = (VisualState)this.FindName("SliderActionCompleted");
            this.AdjustValueSliderHorizontal = (Slider)this.FindName("AdjustValueSliderHorizontal");
            this.AdjustValueSliderVertical = (Slider)this.FindName("AdjustValueSliderVertical");
            this.ButtonsContainer = (Grid)this.FindName("ButtonsContainer");
            this.AutofixPanel = (Grid)this.FindName("AutofixPanel");
            this.AutofixBtnOrientationWrap = (Grid)this.FindName("AutofixBtnOrientationWrap");
            this.AutofixBtn = (IconToggleButton)this.FindName("AutofixBtn");
            this.AdjustmentOneValueOrientationWrap = (Grid)this.FindName("AdjustmentOneValueOrientationWrap");
            this.AdjustmentOneValue = (TextBlock)this.FindName("AdjustmentOneValue");
            this.AdjustmentOneBtnOrientationWrap = (Grid)this.FindName("AdjustmentOneBtnOrientationWrap");
            this.AdjustmentOneBtn = (IconToggleButton)this.FindName("AdjustmentOneBtn");
            this.AdjustmentTwoValueOrientationWrap = (Grid)this.FindName("AdjustmentTwoValueOrientationWrap");
            this.AdjustmentTwoValue = (TextBlock)this.FindName("AdjustmentTwoValue");
            this.AdjustmentTwoBtnOrientationWrap = (Grid)this.FindName("AdjustmentTwoBtnOrientationWrap");
            this.AdjustmentTwoBtn = (IconToggleButton)this.FindName("AdjustmentTwoBtn");
            this.AdjustmentThreeValueOrientationWrap = (Grid)this.FindName("AdjustmentThreeValueOrientationWrap");
            this.AdjustmentThreeValue = (TextBlock)this.FindName("AdjustmentThreeValue");
            this.AdjustmentThreeBtnOrientationWrap = (Grid)this.FindName("AdjustmentThreeBtnOrientationWrap");
            this.AdjustmentThreeBtn = (IconToggleButton)this.FindName("AdjustmentThreeBtn");
            this.AdjustmentFourValueOrientationWrap = (Grid)this.FindName("AdjustmentFourValueOrientationWrap");
            this.AdjustmentFourValue = (TextBlock)this.FindName("AdjustmentFourValue");
            this.AdjustmentFourBtnOrientationWrap = (Grid)this.FindName("AdjustmentFourBtnOrientationWrap");
            this.AdjustmentFourBtn = (IconToggleButton)this.FindName("AdjustmentFourBtn");
            this.AdjustmentFiveValueOrientationWrap = (Grid)this.FindName("AdjustmentFiveValueOrientationWrap");
            this.AdjustmentFiveValue = (TextBlock)this.FindName("AdjustmentFiveValue");
            this.AdjustmentFiveBtnOrientationWrap = (Grid)this.FindName("AdjustmentFiveBtnOrientationWrap");
            this.AdjustmentFiveBtn = (IconToggleButton)this.FindName("AdjustmentFiveBtn");
        }
    }
}
