using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class FilterToolsControl : RotatingControlBase
    {
        private FilterToolsControl FiltersControl;

        private Storyboard HideFilterOnPortrait;

        private Storyboard ShowFilterOnPortrait;

        private Storyboard ShowFilterOnLandscapeLeft;

        private Storyboard ShowFilterOnLandscapeRight;

        private Storyboard HideFilterOnLandscapeLeft;

        private Storyboard HideFilterOnLandscapeRight;

        private Grid LayoutRoot;

        private VisualStateGroup OrientationVisualStateGroup;

        private VisualState Portrait;

        private VisualState LandscapeLeft;

        private VisualState LandscapeRight;

        private ScrollViewer ScrollViewer;

        private Grid ButtonsContainer;

        private Grid OriginalBtnOrientationWrap;

        private IconToggleButton OriginalBtn;

        private Grid WarmCaressBtnOrientationWrap;

        private IconToggleButton WarmCaressBtn;

        private Grid RetroToneBtnOrientationWrap;

        private IconToggleButton RetroToneBtn;

        private Grid RetroCoolBtnOrientationWrap;

        private IconToggleButton RetroCoolBtn;

        private Grid VividBtnOrientationWrap;

        private IconToggleButton VividBtn;

        private Grid OpalBtnOrientationWrap;

        private IconToggleButton OpalBtn;

        private Grid IndoorBtnOrientationWrap;

        private IconToggleButton IndoorBtn;

        private Grid SeashellBtnOrientationWrap;

        private IconToggleButton SeashellBtn;

        private Grid BlackWhiteStrongBtnOrientationWrap;

        private IconToggleButton BlackWhiteStrongBtn;

        private Grid BlackWhiteAntiqueBtnOrientationWrap;

        private IconToggleButton BlackWhiteAntiqueBtn;

        private Grid BlackAndWhiteBtnOrientationWrap;

        private IconToggleButton BlackAndWhiteBtn;

        private Grid NightlifeBtnOrientationWrap;

        private IconToggleButton NightlifeBtn;

        private Grid SunsetBtnOrientationWrap;

        private IconToggleButton SunsetBtn;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/FilterToolsControl.xaml", UriKind.Relative));
            this.FiltersControl = (FilterToolsControl)this.FindName("FiltersControl");
            this.HideFilterOnPortrait = (Storyboard)this.FindName("HideFilterOnPortrait");
            this.ShowFilterOnPortrait = (Storyboard)this.FindName("ShowFilterOnPortrait");
            this.ShowFilterOnLandscapeLeft = (Storyboard)this.FindName("ShowFilterOnLandscapeLeft");
            this.ShowFilterOnLandscapeRight = (Storyboard)this.FindName("ShowFilterOnLandscapeRight");
            this.HideFilterOnLandscapeLeft = (Storyboard)this.FindName("HideFilterOnLandscapeLeft");
            this.HideFilterOnLandscapeRight = (Storyboard)this.FindName("HideFilterOnLandscapeRight");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.OrientationVisualStateGroup = (VisualStateGroup)this.FindName("OrientationVisualStateGroup");
            this.Portrait = (VisualState)this.FindName("Portrait");
            this.LandscapeLeft = (VisualState)this.FindName("LandscapeLeft");
            this.LandscapeRight = (VisualState)this.FindName("LandscapeRight");
            this.ScrollViewer = (ScrollViewer)this.FindName("ScrollViewer");
            this.ButtonsContainer = (Grid)this.FindName("ButtonsContainer");
            this.OriginalBtnOrientationWrap = (Grid)this.FindName("OriginalBtnOrientationWrap");
            this.OriginalBtn = (IconToggleButton)this.FindName("OriginalBtn");
            this.WarmCaressBtnOrientationWrap = (Grid)this.FindName("WarmCaressBtnOrientationWrap");
            this.WarmCaressBtn = (IconToggleButton)this.FindName("WarmCaressBtn");
            this.RetroToneBtnOrientationWrap = (Grid)this.FindName("RetroToneBtnOrientationWrap");
            this.RetroToneBtn = (IconToggleButton)this.FindName("RetroToneBtn");
            this.RetroCoolBtnOrientationWrap = (Grid)this.FindName("RetroCoolBtnOrientationWrap");
            this.RetroCoolBtn = (IconToggleButton)this.FindName("RetroCoolBtn");
            this.VividBtnOrientationWrap = (Grid)this.FindName("VividBtnOrientationWrap");
            this.VividBtn = (IconToggleButton)this.FindName("VividBtn");
            this.OpalBtnOrientationWrap = (Grid)this.FindName("OpalBtnOrientationWrap");
            this.OpalBtn = (IconToggleButton)this.FindName("OpalBtn");
            this.IndoorBtnOrientationWrap = (Grid)this.FindName("IndoorBtnOrientationWrap");
            this.IndoorBtn = (IconToggleButton)this.FindName("IndoorBtn");
            this.SeashellBtnOrientationWrap = (Grid)this.FindName("SeashellBtnOrientationWrap");
            this.SeashellBtn = (IconToggleButton)this.FindName("SeashellBtn");
            this.BlackWhiteStrongBtnOrientationWrap = (Grid)this.FindName("BlackWhiteStrongBtnOrientationWrap");
            this.BlackWhiteStrongBtn = (IconToggleButton)this.FindName("BlackWhiteStrongBtn");
            this.BlackWhiteAntiqueBtnOrientationWrap = (Grid)this.FindName("BlackWhiteAntiqueBtnOrientationWrap");
            this.BlackWhiteAntiqueBtn = (IconToggleButton)this.FindName("BlackWhiteAntiqueBtn");
            this.BlackAndWhiteBtnOrientationWrap = (Grid)this.FindName("BlackAndWhiteBtnOrientationWrap");
            this.BlackAndWhiteBtn = (IconToggleButton)this.FindName("BlackAndWhiteBtn");
            this.NightlifeBtnOrientationWrap = (Grid)this.FindName("NightlifeBtnOrientationWrap");
            this.NightlifeBtn = (IconToggleButton)this.FindName("NightlifeBtn");
            this.SunsetBtnOrientationWrap = (Grid)this.FindName("SunsetBtnOrientationWrap");
            this.SunsetBtn = (IconToggleButton)this.FindName("SunsetBtn");
        }
    }
}
