using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class ColorPopToolsControl : RotatingControlBase
    {
        private Storyboard HideColorPopOnPortrait;

        private Storyboard ShowColorPopOnPortrait;

        private Storyboard ShowColorPopOnLandscapeLeft;

        private Storyboard ShowColorPopOnLandscapeRight;

        private Storyboard HideColorPopOnLandscapeLeft;

        private Storyboard HideColorPopOnLandscapeRight;

        private Grid LayoutRoot;

        private VisualStateGroup VisualStateGroup;

        private VisualState Portrait;

        private VisualState LandscapeLeft;

        private VisualState LandscapeRight;

        private Grid ButtonsContainer;

        private Grid ColorButtonsContainer;

        private Grid ColorBox1BtnOrientationWrap;

        private IconToggleButton ColorBox1Btn;

        private Grid ColorBox2BtnOrientationWrap;

        private IconToggleButton ColorBox2Btn;

        private Grid ColorBox3BtnOrientationWrap;

        private IconToggleButton ColorBox3Btn;

        private Grid ColorBox4BtnOrientationWrap;

        private IconToggleButton ColorBox4Btn;

        private Grid ColorBox5BtnOrientationWrap;

        private IconToggleButton ColorBox5Btn;

        private Grid ToolSelectionButtonsContainer;

        private Grid EditBtnOrientationWrap;

        private IconToggleButton EditBtn;

        private Grid FloodColorBtnOrientationWrap;

        private IconToggleButton FloodBtn;

        private Grid EditButtonsContainer;

        private Grid DrawColorBtnOrientationWrap;

        private IconToggleButton DrawColorBtn;

        private Grid EraseColorBtnOrientationWrap;

        private IconToggleButton EraseColorBtn;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/ColorPopToolsControl.xaml", UriKind.Relative));
            this.HideColorPopOnPortrait = (Storyboard)this.FindName("HideColorPopOnPortrait");
            this.ShowColorPopOnPortrait = (Storyboard)this.FindName("ShowColorPopOnPortrait");
            this.ShowColorPopOnLandscapeLeft = (Storyboard)this.FindName("ShowColorPopOnLandscapeLeft");
            this.ShowColorPopOnLandscapeRight = (Storyboard)this.FindName("ShowColorPopOnLandscapeRight");
            this.HideColorPopOnLandscapeLeft = (Storyboard)this.FindName("HideColorPopOnLandscapeLeft");
            this.HideColorPopOnLandscapeRight = (Storyboard)this.FindName("HideColorPopOnLandscapeRight");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.VisualStateGroup = (VisualStateGroup)this.FindName("VisualStateGroup");
            this.Portrait = (VisualState)this.FindName("Portrait");
            this.LandscapeLeft = (VisualState)this.FindName("LandscapeLeft");
            this.LandscapeRight = (VisualState)this.FindName("LandscapeRight");
            this.ButtonsContainer = (Grid)this.FindName("ButtonsContainer");
            this.ColorButtonsContainer = (Grid)this.FindName("ColorButtonsContainer");
            this.ColorBox1BtnOrientationWrap = (Grid)this.FindName("ColorBox1BtnOrientationWrap");
            this.ColorBox1Btn = (IconToggleButton)this.FindName("ColorBox1Btn");
            this.ColorBox2BtnOrientationWrap = (Grid)this.FindName("ColorBox2BtnOrientationWrap");
            this.ColorBox2Btn = (IconToggleButton)this.FindName("ColorBox2Btn");
            this.ColorBox3BtnOrientationWrap = (Grid)this.FindName("ColorBox3BtnOrientationWrap");
            this.ColorBox3Btn = (IconToggleButton)this.FindName("ColorBox3Btn");
            this.ColorBox4BtnOrientationWrap = (Grid)this.FindName("ColorBox4BtnOrientationWrap");
            this.ColorBox4Btn = (IconToggleButton)this.FindName("ColorBox4Btn");
            this.ColorBox5BtnOrientationWrap = (Grid)this.FindName("ColorBox5BtnOrientationWrap");
            this.ColorBox5Btn = (IconToggleButton)this.FindName("ColorBox5Btn");
            this.ToolSelectionButtonsContainer = (Grid)this.FindName("ToolSelectionButtonsContainer");
            this.EditBtnOrientationWrap = (Grid)this.FindName("EditBtnOrientationWrap");
            this.EditBtn = (IconToggleButton)this.FindName("EditBtn");
            this.FloodColorBtnOrientationWrap = (Grid)this.FindName("FloodColorBtnOrientationWrap");
            this.FloodBtn = (IconToggleButton)this.FindName("FloodBtn");
            this.EditButtonsContainer = (Grid)this.FindName("EditButtonsContainer");
            this.DrawColorBtnOrientationWrap = (Grid)this.FindName("DrawColorBtnOrientationWrap");
            this.DrawColorBtn = (IconToggleButton)this.FindName("DrawColorBtn");
            this.EraseColorBtnOrientationWrap = (Grid)this.FindName("EraseColorBtnOrientationWrap");
            this.EraseColorBtn = (IconToggleButton)this.FindName("EraseColorBtn");
        }
    }
}
