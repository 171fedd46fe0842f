using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

namespace Lumia.CameraApp.Controls
{
    partial class CaptureButtonProgressArc : UserControl
    {
        private Storyboard ShutterDelayStoryboard;

        private DoubleAnimation ShutterDelayAnimation;

        private Storyboard ProgressStoryboard;

        private DoubleAnimation ProgressAnimation;

        private Storyboard FastProgressStoryboard;

        private DoubleAnimation FastProgressAnimation;

        private Grid LayoutRoot;

        private ArcControl Arc;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/CaptureButtonProgressArc.xaml"), ComponentResourceLocation.Application);
            this.ShutterDelayStoryboard = (Storyboard)this.FindName("ShutterDelayStoryboard");
            this.ShutterDelayAnimation = (DoubleAnimation)this.FindName("ShutterDelayAnimation");
            this.ProgressStoryboard = (Storyboard)this.FindName("ProgressStoryboard");
            this.ProgressAnimation = (DoubleAnimation)this.FindName("ProgressAnimation");
            this.FastProgressStoryboard = (Storyboard)this.FindName("FastProgressStoryboard");
            this.FastProgressAnimation = (DoubleAnimation)this.FindName("FastProgressAnimation");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.Arc = (ArcControl)this.FindName("Arc");
        }
    }
}
