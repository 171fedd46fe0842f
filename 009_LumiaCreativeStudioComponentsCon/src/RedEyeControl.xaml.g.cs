using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class RedEyeControl : ControlBase
    {
        private Canvas RedEyeCanvas;

        private Storyboard RedEyeCircleAnimation;

        private Ellipse RedEyeCircle;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/RedEyeControl.xaml", UriKind.Relative));
            this.RedEyeCanvas = (Canvas)this.FindName("RedEyeCanvas");
            this.RedEyeCircleAnimation = (Storyboard)this.FindName("RedEyeCircleAnimation");
            this.RedEyeCircle = (Ellipse)this.FindName("RedEyeCircle");
        }
    }
}
