using System;
using Lumia.CameraApp.Controls;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Pages
{
    partial class CameraPage : Page
    {
        private Grid LayoutRoot;

        private Viewfinder Viewfinder;

        private CaptureButton CaptureButton;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Pages/CameraPage.xaml"), ComponentResourceLocation.Application);
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.Viewfinder = (Viewfinder)this.FindName("Viewfinder");
            this.CaptureButton = (CaptureButton)this.FindName("CaptureButton");
        }
    }
}
