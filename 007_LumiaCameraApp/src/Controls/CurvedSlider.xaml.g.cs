using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;

namespace Lumia.CameraApp.Controls
{
    partial class CurvedSlider : UserControl
    {
        private Storyboard StoryBoardOrientation;

        private DoubleAnimation DAOrientation0;

        private DoubleAnimation DAOrientation1;

        private Storyboard StoryBoardBringIn;

        private DoubleAnimation DABringInRotate;

        private DoubleAnimation DABringInAlpha;

        private Storyboard StoryBoardBringOut;

        private DoubleAnimation DABringOutRotate;

        private DoubleAnimation DABringOutAlpha;

        private Storyboard StoryBoardAlphaIn;

        private DoubleAnimation DAAlphaInAlpha;

        private Storyboard StoryBoardAlphaOut;

        private DoubleAnimation DAAlphaOutAlpha;

        private Canvas LayoutRoot;

        private CompositeTransform CanvasTransform;

        private Canvas LayoutRootInner;

        private CompositeTransform CanvasTransformInner;

        private ArcControl RingBG;

        private ArcControl RingAccent;

        private ArcControl RingGrabber;

        private Canvas LabelCanvas;

        private Grid SliderLabelGrid;

        private RotateTransform SliderLabelOrientationTransform;

        private Grid SliderLabel0;

        private TranslateTransform SliderLabel0Transform;

        private TextBlock SliderTextLabel0;

        private Image SliderImageLabel0;

        private Grid SliderLabel1;

        private TranslateTransform SliderLabel1Transform;

        private TextBlock SliderTextLabel1;

        private Image SliderImageLabel1;

        private Grid SliderThumb;

        private TranslateTransform ThumbIconTransform;

        private Grid HandleGrabber;

        private Rectangle SliderThumbBackground;

        private Image SliderThumbIcon;

        private RotateTransform SliderThumbOrientationTransform;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/CurvedSlider.xaml"), ComponentResourceLocation.Application);
            this.StoryBoardOrientation = (Storyboard)this.FindName("StoryBoardOrientation");
            this.DAOrientation0 = (DoubleAnimation)this.FindName("DAOrientation0");
            this.DAOrientation1 = (DoubleAnimation)this.FindName("DAOrientation1");
            this.StoryBoardBringIn = (Storyboard)this.FindName("StoryBoardBringIn");
            this.DABringInRotate = (DoubleAnimation)this.FindName("DABringInRotate");
            this.DABringInAlpha = (DoubleAnimation)this.FindName("DABringInAlpha");
            this.StoryBoardBringOut = (Storyboard)this.FindName("StoryBoardBringOut");
            this.DABringOutRotate = (DoubleAnimation)this.FindName("DABringOutRotate");
            this.DABringOutAlpha = (DoubleAnimation)this.FindName("DABringOutAlpha");
            this.StoryBoardAlphaIn = (Storyboard)this.FindName("StoryBoardAlphaIn");
            this.DAAlphaInAlpha = (DoubleAnimation)this.FindName("DAAlphaInAlpha");
            this.StoryBoardAlphaOut = (Storyboard)this.FindName("StoryBoardAlphaOut");
            this.DAAlphaOutAlpha = (DoubleAnimation)this.FindName("DAAlphaOutAlpha");
            this.LayoutRoot = (Canvas)this.FindName("LayoutRoot");
            this.CanvasTransform = (CompositeTransform)this.FindName("CanvasTransform");
            this.LayoutRootInner = (Canvas)this.FindName("LayoutRootInner");
            this.CanvasTransformInner = (CompositeTransform)this.FindName("CanvasTransformInner");
            this.RingBG = (ArcControl)this.FindName("RingBG");
            this.RingAccent = (ArcControl)this.FindName("RingAccent");
            this.RingGrabber = (ArcControl)this.FindName("RingGrabber");
            this.LabelCanvas = (Canvas)this.FindName("LabelCanvas");
            this.SliderLabelGrid = (Grid)this.FindName("SliderLabelGrid");
            this.SliderLabelOrientationTransform = (RotateTransform)this.FindName("SliderLabelOrientationTransform");
            this.SliderLabel0 = (Grid)this.FindName("SliderLabel0");
            this.SliderLabel0Transform = (TranslateTransform)this.FindName("SliderLabel0Transform");
            this.SliderTextLabel0 = (TextBlock)this.FindName("SliderTextLabel0");
            this.SliderImageLabel0 = (Image)this.FindName("SliderImageLabel0");
            this.SliderLabel1 = (Grid)this.FindName("SliderLabel1");
            this.SliderLabel1Transform = (TranslateTransform)this.FindName("SliderLabel1Transform");
            this.SliderTextLabel1 = (TextBlock)this.FindName("SliderTextLabel1");
            this.SliderImageLabel1 = (Image)this.FindName("SliderImageLabel1");
            this.SliderThumb = (Grid)this.FindName("SliderThumb");
            this.ThumbIconTransform = (TranslateTransform)this.FindName("ThumbIconTransform");
            this.HandleGrabber = (Grid)this.FindName("HandleGrabber");
            this.SliderThumbBackground = (Rectangle)this.FindName("SliderThumbBackground");
            this.SliderThumbIcon = (Image)this.FindName("SliderThumbIcon");
            this.SliderThumbOrientationTransform = (RotateTransform)this.FindName("SliderThumbOrientationTransform");
        }
    }
}
