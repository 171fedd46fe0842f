using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lumia.CameraApp.Controls
{
    partial class SavingImageText : UserControl
    {
        private Grid LayoutRoot;

        private ProgressBar ProgressBar;

        private RotateTransform ProgressBarRotateTransform;

        private TextBlock SavingText;

        private RotateTransform TextRotateTransform;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/SavingImageText.xaml"), ComponentResourceLocation.Application);
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.ProgressBar = (ProgressBar)this.FindName("ProgressBar");
            this.ProgressBarRotateTransform = (RotateTransform)this.FindName("ProgressBarRotateTransform");
            this.SavingText = (TextBlock)this.FindName("SavingText");
            this.TextRotateTransform = (RotateTransform)this.FindName("TextRotateTransform");
        }
    }
}
