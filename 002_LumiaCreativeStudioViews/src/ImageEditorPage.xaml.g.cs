using System;
using System.Windows;
using System.Windows.Controls;

namespace Lumia.CreativeStudio.Views
{
    partial class ImageEditorPage
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio;component/Views/ImageEditorPage.xaml", UriKind.Relative));
            this.DrawingSurfaceBackground = (DrawingSurfaceBackgroundGrid)this.FindName("DrawingSurfaceBackground");
            this.ImageViewer = (Lumia.ImageViewer.ImageViewerControl)this.FindName("ImageViewer");
            this.FloatingTextControl = (Lumia.CreativeStudio.Components.Controls.FloatingTextControl)this.FindName("FloatingTextControl");
        }
    }
}
