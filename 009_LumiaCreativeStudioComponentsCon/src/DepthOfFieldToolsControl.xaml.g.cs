using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class DepthOfFieldToolsControl : RotatingControlBase
    {
        private Storyboard HideDofOnPortrait;

        private Storyboard ShowDofOnPortrait;

        private Storyboard ShowDofOnLandscapeLeft;

        private Storyboard ShowDofOnLandscapeRight;

        private Storyboard HideDofOnLandscapeLeft;

        private Storyboard HideDofOnLandscapeRight;

        private Grid LayoutRoot;

        private VisualStateGroup VisualStateGroup;

        private VisualState Portrait;

        private VisualState LandscapeLeft;

        private VisualState LandscapeRight;

        private Slider BlurLevelSlider;

        private Grid ButtonsContainer;

        private Grid ToolButtonsContainer;

        private Grid FocusBtnOrientationWrap;

        private IconToggleButton FocusBtn;

        private Grid BlurBtnOrientationWrap;

        private IconToggleButton BlurBtn;

        private Grid EditBtnOrientationWrap;

        private IconButton EditBtn;

        private Grid BlurModeBtnOrientationWrap;

        private IconButton BlurModeBtn;

        private Grid EditButtonsContainer;

        private Grid AddBtnOrientationWrap;

        private IconToggleButton AddBtn;

        private Grid EraseBtnOrientationWrap;

        private IconToggleButton EraseBtn;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/DepthOfFieldToolsControl.xaml", UriKind.Relative));
            this.HideDofOnPortrait = (Storyboard)this.FindName("HideDofOnPortrait");
            this.ShowDofOnPortrait = (Storyboard)this.FindName("ShowDofOnPortrait");
            this.ShowDofOnLandscapeLeft = (Storyboard)this.FindName("ShowDofOnLandscapeLeft");
            this.ShowDofOnLandscapeRight = (Storyboard)this.FindName("ShowDofOnLandscapeRight");
            this.HideDofOnLandscapeLeft = (Storyboard)this.FindName("HideDofOnLandscapeLeft");
            this.HideDofOnLandscapeRight = (Storyboard)this.FindName("HideDofOnLandscapeRight");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.VisualStateGroup = (VisualStateGroup)this.FindName("VisualStateGroup");
            this.Portrait = (VisualState)this.FindName("Portrait");
            this.LandscapeLeft = (VisualState)this.FindName("LandscapeLeft");
            this.LandscapeRight = (VisualState)this.FindName("LandscapeRight");
            this.BlurLevelSlider = (Slider)this.FindName("BlurLevelSlider");
            this.ButtonsContainer = (Grid)this.FindName("ButtonsContainer");
            this.ToolButtonsContainer = (Grid)this.FindName("ToolButtonsContainer");
            this.FocusBtnOrientationWrap = (Grid)this.FindName("FocusBtnOrientationWrap");
            this.FocusBtn = (IconToggleButton)this.FindName("FocusBtn");
            this.BlurBtnOrientationWrap = (Grid)this.FindName("BlurBtnOrientationWrap");
            this.BlurBtn = (IconToggleButton)this.FindName("BlurBtn");
            this.EditBtnOrientationWrap = (Grid)this.FindName("EditBtnOrientationWrap");
            this.EditBtn = (IconButton)this.FindName("EditBtn");
            this.BlurModeBtnOrientationWrap = (Grid)this.FindName("BlurModeBtnOrientationWrap");
            this.BlurModeBtn = (IconButton)this.FindName("BlurModeBtn");
            this.EditButtonsContainer = (Grid)this.FindName("EditButtonsContainer");
            this.AddBtnOrientationWrap = (Grid)this.FindName("AddBtnOrientationWrap");
            this.AddBtn = (IconToggleButton)this.FindName("AddBtn");
            this.EraseBtnOrientationWrap = (Grid)this.FindName("EraseBtnOrientationWrap");
            this.EraseBtn = (IconToggleButton)this.FindName("EraseBtn");
        }
    }
}
