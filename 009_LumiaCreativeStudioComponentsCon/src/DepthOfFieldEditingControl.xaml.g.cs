using System;
using System.Windows;
using System.Windows.Controls;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class DepthOfFieldEditingControl : UserControl
    {
        private Canvas RootCanvas;

        private Canvas ScribbleDrawingCanvas;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/DepthOfFieldEditingControl.xaml", UriKind.Relative));
            this.RootCanvas = (Canvas)this.FindName("RootCanvas");
            this.ScribbleDrawingCanvas = (Canvas)this.FindName("ScribbleDrawingCanvas");
        }
    }
}
