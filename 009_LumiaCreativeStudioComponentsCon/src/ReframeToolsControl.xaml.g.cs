using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class ReframeToolsControl : RotatingControlBase
    {
        private Storyboard HideReframeOnPortrait;

        private Storyboard ShowReframeOnPortrait;

        private Storyboard ShowReframeOnLandscapeLeft;

        private Storyboard ShowReframeOnLandscapeRight;

        private Storyboard HideReframeOnLandscapeLeft;

        private Storyboard HideReframeOnLandscapeRight;

        private Grid LayoutRoot;

        private VisualStateGroup VisualStateGroup;

        private VisualState Portrait;

        private VisualState LandscapeLeft;

        private VisualState LandscapeRight;

        private Grid ButtonsContainer;

        private Grid ReframeBtnOrientationWrap;

        private IconButton ReframeBtn;

        private Grid RotateBtnOrientationWrap;

        private IconButton RotateBtn;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/ReframeToolsControl.xaml", UriKind.Relative));
            this.HideReframeOnPortrait = (Storyboard)this.FindName("HideReframeOnPortrait");
            this.ShowReframeOnPortrait = (Storyboard)this.FindName("ShowReframeOnPortrait");
            this.ShowReframeOnLandscapeLeft = (Storyboard)this.FindName("ShowReframeOnLandscapeLeft");
            this.ShowReframeOnLandscapeRight = (Storyboard)this.FindName("ShowReframeOnLandscapeRight");
            this.HideReframeOnLandscapeLeft = (Storyboard)this.FindName("HideReframeOnLandscapeLeft");
            this.HideReframeOnLandscapeRight = (Storyboard)this.FindName("HideReframeOnLandscapeRight");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.VisualStateGroup = (VisualStateGroup)this.FindName("VisualStateGroup");
            this.Portrait = (VisualState)this.FindName("Portrait");
            this.LandscapeLeft = (VisualState)this.FindName("LandscapeLeft");
            this.LandscapeRight = (VisualState)this.FindName("LandscapeRight");
            this.ButtonsContainer = (Grid)this.FindName("ButtonsContainer");
            this.ReframeBtnOrientationWrap = (Grid)this.FindName("ReframeBtnOrientationWrap");
            this.ReframeBtn = (IconButton)this.FindName("ReframeBtn");
            this.RotateBtnOrientationWrap = (Grid)this.FindName("RotateBtnOrientationWrap");
            this.RotateBtn = (IconButton)this.FindName("RotateBtn");
        }
    }
}
