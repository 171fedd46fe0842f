using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Lumia.CameraApp.Controls
{
    partial class TimerControl : UserControl
    {
        private UserControl Control;

        private Storyboard HundredsAnimation;

        private DoubleAnimation TimeAnimation;

        private Storyboard FadeIn;

        private Storyboard FadeOut;

        private SolidColorBrush HundredsBrush;

        private Grid LayoutRoot;

        private StackPanel TimerStackPanel;

        private RotateTransform TimerRotateTransform;

        private TextBlock TimerTextBlock;

        private Run TimeString;

        private Run DotSep;

        private Run Hundreds;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/TimerControl.xaml"), ComponentResourceLocation.Application);
            this.Control = (UserControl)this.FindName("Control");
            this.HundredsAnimation = (Storyboard)this.FindName("HundredsAnimation");
            this.TimeAnimation = (DoubleAnimation)this.FindName("TimeAnimation");
            this.FadeIn = (Storyboard)this.FindName("FadeIn");
            this.FadeOut = (Storyboard)this.FindName("FadeOut");
            this.HundredsBrush = (SolidColorBrush)this.FindName("HundredsBrush");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.TimerStackPanel = (StackPanel)this.FindName("TimerStackPanel");
            this.TimerRotateTransform = (RotateTransform)this.FindName("TimerRotateTransform");
            this.TimerTextBlock = (TextBlock)this.FindName("TimerTextBlock");
            this.TimeString = (Run)this.FindName("TimeString");
            this.DotSep = (Run)this.FindName("DotSep");
            this.Hundreds = (Run)this.FindName("Hundreds");
        }
    }
}
