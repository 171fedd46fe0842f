using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Lumia.CameraApp.Controls
{
    partial class Viewfinder : UserControl
    {
        private Storyboard SlideStoryboard;

        private DoubleAnimation SlideAnimation;

        private TranslateTransform SlideTransform;

        private Canvas ViewfinderContainer;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/Viewfinder.xaml"), ComponentResourceLocation.Application);
            this.SlideStoryboard = (Storyboard)this.FindName("SlideStoryboard");
            this.SlideAnimation = (DoubleAnimation)this.FindName("SlideAnimation");
            this.SlideTransform = (TranslateTransform)this.FindName("SlideTransform");
            this.ViewfinderContainer = (Canvas)this.FindName("ViewfinderContainer");
        }
    }
}
