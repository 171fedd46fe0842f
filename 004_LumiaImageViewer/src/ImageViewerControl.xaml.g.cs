using System;
using System.Windows;
using System.Windows.Controls;

namespace Lumia.ImageViewer
{
    partial class ImageViewerControl : UserControl
    {
        private DrawingSurface DrawingSurface;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.ImageViewer;component/ImageViewerControl.xaml", UriKind.Relative));
            this.DrawingSurface = (DrawingSurface)this.FindName("DrawingSurface");
        }
    }
}
