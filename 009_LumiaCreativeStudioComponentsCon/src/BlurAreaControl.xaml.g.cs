using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Lumia.CreativeStudio.ViewModel.IoC;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class BlurAreaControl : InjectableUserControl
    {
        private Storyboard CircularAnimation;

        private Storyboard RectangularAnimation;

        private Canvas LayoutRoot;

        private Ellipse CircularBlurArea;

        private Rectangle RectangularBlurArea;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/BlurAreaControl.xaml", UriKind.Relative));
            this.CircularAnimation = (Storyboard)this.FindName("CircularAnimation");
            this.RectangularAnimation = (Storyboard)this.FindName("RectangularAnimation");
            this.LayoutRoot = (Canvas)this.FindName("LayoutRoot");
            this.CircularBlurArea = (Ellipse)this.FindName("CircularBlurArea");
            this.RectangularBlurArea = (Rectangle)this.FindName("RectangularBlurArea");
        }
    }
}
