using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.AppTk.UserControls
{
    partial class ImageButton : Button
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///ImageButton.xaml"), ComponentResourceLocation.Application);
        }
    }
}
