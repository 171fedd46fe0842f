using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Lumia.AppTk.UserControls
{
    partial class Banner : UserControl
    {
        private UserControl BannerControl;

        private Storyboard StoryboardShowBanner;

        private DoubleAnimation AnimationShowBanner;

        private Storyboard StoryboardHideBanner;

        private DoubleAnimation AnimationHideBanner;

        private Grid LayoutRoot;

        private Grid GridBanner;

        private TranslateTransform TranslateTransformBanner;

        private TextBlock TextBlockText;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Banner.xaml"), ComponentResourceLocation.Application);
            this.BannerControl = (UserControl)this.FindName("BannerControl");
            this.StoryboardShowBanner = (Storyboard)this.FindName("StoryboardShowBanner");
            this.AnimationShowBanner = (DoubleAnimation)this.FindName("AnimationShowBanner");
            this.StoryboardHideBanner = (Storyboard)this.FindName("StoryboardHideBanner");
            this.AnimationHideBanner = (DoubleAnimation)this.FindName("AnimationHideBanner");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.GridBanner = (Grid)this.FindName("GridBanner");
            this.TranslateTransformBanner = (TranslateTransform)this.FindName("TranslateTransformBanner");
            this.TextBlockText = (TextBlock)this.FindName("TextBlockText");
        }
    }
}
