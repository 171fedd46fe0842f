using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;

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
