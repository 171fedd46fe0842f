using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.MagicEdit.UserControls
{
    partial class CroppedImage : UserControl
    {
        private Image Image;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///UserControls/CroppedImage.xaml"), ComponentResourceLocation.Application);
            this.Image = (Image)this.FindName("Image");
        }
    }
}
