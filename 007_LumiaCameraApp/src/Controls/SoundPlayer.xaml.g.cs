using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Controls
{
    partial class SoundPlayer : UserControl
    {
        private MediaElement Player;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Controls/SoundPlayer.xaml"), ComponentResourceLocation.Application);
            this.Player = (MediaElement)this.FindName("Player");
        }
    }
}
