using System;
using System.Windows;
using System.Windows.Controls;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class FtuSave : UserControl
    {
        private Grid LayoutRoot;

        private TextBlock FtuTextBlock;

        private Button OkButton;

        private Image ArrowImage;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/FtuSave.xaml", UriKind.Relative));
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.FtuTextBlock = (TextBlock)this.FindName("FtuTextBlock");
            this.OkButton = (Button)this.FindName("OkButton");
            this.ArrowImage = (Image)this.FindName("ArrowImage");
        }
    }
}
