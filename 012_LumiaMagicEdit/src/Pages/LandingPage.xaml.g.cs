using System;
using Lumia.AppTk.Framework.MVVM.Jupiter;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.MagicEdit.Pages
{
    partial class LandingPage : PageBase
    {
        private Grid LayoutRoot;

        private StackPanel TitlePanel;

        private ListView ListView;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Pages/LandingPage.xaml"), ComponentResourceLocation.Application);
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.TitlePanel = (StackPanel)this.FindName("TitlePanel");
            this.ListView = (ListView)this.FindName("ListView");
        }
    }
}
