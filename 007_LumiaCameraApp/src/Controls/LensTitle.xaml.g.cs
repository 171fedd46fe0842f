using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Lumia.CameraApp.Controls
{
    partial class LensTitle : UserControl
    {
        private Storyboard StoryBoardFadeIn;

        private DoubleAnimation AnimationFadeIn;

        private Storyboard StoryboardFadeOut;

        private DoubleAnimation AnimationFadeOut;

        private Grid LayoutRoot;

        private StackPanel TextStackPanel;

        private RotateTransform TextRotateTransform;

        private TextBlock InfoTextBlock;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/LensTitle.xaml"), ComponentResourceLocation.Application);
            this.StoryBoardFadeIn = (Storyboard)this.FindName("StoryBoardFadeIn");
            this.AnimationFadeIn = (DoubleAnimation)this.FindName("AnimationFadeIn");
            this.StoryboardFadeOut = (Storyboard)this.FindName("StoryboardFadeOut");
            this.AnimationFadeOut = (DoubleAnimation)this.FindName("AnimationFadeOut");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.TextStackPanel = (StackPanel)this.FindName("TextStackPanel");
            this.TextRotateTransform = (RotateTransform)this.FindName("TextRotateTransform");
            this.InfoTextBlock = (TextBlock)this.FindName("InfoTextBlock");
        }
    }
}
