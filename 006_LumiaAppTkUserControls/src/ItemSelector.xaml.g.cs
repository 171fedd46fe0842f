using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace Lumia.AppTk.UserControls
{
    partial class ItemSelector : UserControl
    {
        private Canvas ItemsCanvas;

        private Thumb SliderElement;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///ItemSelector.xaml"), ComponentResourceLocation.Application);
            this.ItemsCanvas = (Canvas)this.FindName("ItemsCanvas");
            this.SliderElement = (Thumb)this.FindName("SliderElement");
        }
    }
}
