using System;
using AlbumUserControlInterface;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Pages
{
    partial class CameraRollPage : Page
    {
        private Button ReliveButton;

        private Button EditButton;

        private Button ShareButton;

        private Button DeleteButton;

        private Button PlayButton;

        private Grid LayoutRoot;

        private Gallery Gallery;

        private StackPanel ItemPanel;

        private TextBlock ItemType;

        private TextBlock AppTitle;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("ms-appx:///Pages/CameraRollPage.xaml"), ComponentResourceLocation.Application);
            this.ReliveButton = (Button)this.FindName("ReliveButton");
            this.EditButton = (Button)this.FindName("EditButton");
            this.ShareButton = (Button)this.FindName("ShareButton");
            this.DeleteButton = (Button)this.FindName("DeleteButton");
            this.PlayButton = (Button)this.FindName("PlayButton");
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.Gallery = (Gallery)this.FindName("Gallery");
            this.ItemPanel = (StackPanel)this.FindName("ItemPanel");
            this.ItemType = (TextBlock)this.FindName("ItemType");
            this.AppTitle = (TextBlock)this.FindName("AppTitle");
        }
    }
}
