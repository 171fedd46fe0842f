using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;

namespace Lumia.CameraApp.Controls
{
    partial class IndicatorButton : UserControl
    {
        private Storyboard StoryBoardOrientation;

        private DoubleAnimation DAOrientation;

        private Grid LayoutRoot;

        private Image ButtonIcon;

        private Grid ContentGrid;

        private RotateTransform OrientationTransform;

        private TextBlock ButtonTextLabel;

        private Image ButtonImageLabel;

        private Line IndicatorDangerLineCtrl;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/IndicatorButton.xaml"), ComponentResourceLocation.Application);
            this.StoryBoardOrientation = (Storyboard)this.FindName("StoryBoardOrientation");
            this.DAOrientation = (DoubleAnimation)this.FindName("DAOrientation");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.ButtonIcon = (Image)this.FindName("ButtonIcon");
            this.ContentGrid = (Grid)this.FindName("ContentGrid");
            this.OrientationTransform = (RotateTransform)this.FindName("OrientationTransform");
            this.ButtonTextLabel = (TextBlock)this.FindName("ButtonTextLabel");
            this.ButtonImageLabel = (Image)this.FindName("ButtonImageLabel");
            this.IndicatorDangerLineCtrl = (Line)this.FindName("IndicatorDangerLineCtrl");
        }
    }
}
