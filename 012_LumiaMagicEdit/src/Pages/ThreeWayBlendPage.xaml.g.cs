using System;
using Lumia.MagicEdit.UserControls;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.MagicEdit.Pages
{
    partial class ThreeWayBlendPage : BlendPageBase
    {
        private ThreeWayBlendPage Page;

        private Grid LayoutRoot;

        private VisualStateGroup OrientationVisualStateGroup;

        private VisualState Portrait;

        private VisualState LandscapeLeft;

        private VisualState LandscapeRight;

        private VisualStateGroup SliderActionVisualStateGroup;

        private VisualState SliderAction;

        private VisualState SliderActionCompleted;

        private CroppedImage ImageA;

        private CroppedImage ImageB;

        private CroppedImage ImageC;

        private Grid SliderOuterGrid;

        private Grid SliderGrid;

        private Slider VerticalOpacitySlider;

        private Slider HorizontalOpacitySlider;

        private Button SaveButton;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Pages/ThreeWayBlendPage.xaml"), ComponentResourceLocation.Application);
            this.Page = (ThreeWayBlendPage)this.FindName("Page");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.OrientationVisualStateGroup = (VisualStateGroup)this.FindName("OrientationVisualStateGroup");
            this.Portrait = (VisualState)this.FindName("Portrait");
            this.LandscapeLeft = (VisualState)this.FindName("LandscapeLeft");
            this.LandscapeRight = (VisualState)this.FindName("LandscapeRight");
            this.SliderActionVisualStateGroup = (VisualStateGroup)this.FindName("SliderActionVisualStateGroup");
            this.SliderAction = (VisualState)this.FindName("SliderAction");
            this.SliderActionCompleted = (VisualState)this.FindName("SliderActionCompleted");
            this.ImageA = (CroppedImage)this.FindName("ImageA");
            this.ImageB = (CroppedImage)this.FindName("ImageB");
            this.ImageC = (CroppedImage)this.FindName("ImageC");
            this.SliderOuterGrid = (Grid)this.FindName("SliderOuterGrid");
            this.SliderGrid = (Grid)this.FindName("SliderGrid");
            this.VerticalOpacitySlider = (Slider)this.FindName("VerticalOpacitySlider");
            this.HorizontalOpacitySlider = (Slider)this.FindName("HorizontalOpacitySlider");
            this.SaveButton = (Button)this.FindName("SaveButton");
        }
    }
}
