using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Lumia.CameraApp.Controls
{
    partial class CaptureButton : UserControl
    {
        private UserControl CaptureBtn;

        private Storyboard StoryBoardOrientation;

        private Storyboard SnapToNewMode;

        private DoubleAnimation SnapAnimation;

        private Storyboard ShowStoryboard;

        private Storyboard HideStoryboard;

        private Canvas LayoutRoot;

        private CompositeTransform CanvasTransform;

        private Canvas ButtonsContainer;

        private TranslateTransform ButtonsContainerTransform;

        private Grid TouchGridLeft;

        private TranslateTransform TouchGridLeftTranslateTransform;

        private Grid TouchGridMiddle;

        private TranslateTransform TouchGridMiddleTranslateTransform;

        private Grid TouchGridRight;

        private TranslateTransform TouchGridRightTranslateTransform;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/CaptureButton.xaml"), ComponentResourceLocation.Application);
            this.CaptureBtn = (UserControl)this.FindName("CaptureBtn");
            this.StoryBoardOrientation = (Storyboard)this.FindName("StoryBoardOrientation");
            this.SnapToNewMode = (Storyboard)this.FindName("SnapToNewMode");
            this.SnapAnimation = (DoubleAnimation)this.FindName("SnapAnimation");
            this.ShowStoryboard = (Storyboard)this.FindName("ShowStoryboard");
            this.HideStoryboard = (Storyboard)this.FindName("HideStoryboard");
            this.LayoutRoot = (Canvas)this.FindName("LayoutRoot");
            this.CanvasTransform = (CompositeTransform)this.FindName("CanvasTransform");
            this.ButtonsContainer = (Canvas)this.FindName("ButtonsContainer");
            this.ButtonsContainerTransform = (TranslateTransform)this.FindName("ButtonsContainerTransform");
            this.TouchGridLeft = (Grid)this.FindName("TouchGridLeft");
            this.TouchGridLeftTranslateTransform = (TranslateTransform)this.FindName("TouchGridLeftTranslateTransform");
            this.TouchGridMiddle = (Grid)this.FindName("TouchGridMiddle");
            this.TouchGridMiddleTranslateTransform = (TranslateTransform)this.FindName("TouchGridMiddleTranslateTransform");
            this.TouchGridRight = (Grid)this.FindName("TouchGridRight");
            this.TouchGridRightTranslateTransform = (TranslateTransform)this.FindName("TouchGridRightTranslateTransform");
        }
    }
}
