using System;
using Lumia.AppTk.Framework.MVVM.Jupiter;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.MagicEdit.Pages
{
    partial class PostSavePage : PageBase
    {
        private Grid LayoutRoot;

        private Image SavedImage;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Pages/PostSavePage.xaml"), ComponentResourceLocation.Application);
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.SavedImage = (Image)this.FindName("SavedImage");
        }
    }
}
