using System;
using System.Windows;
using System.Windows.Controls;

namespace Lumia.CreativeStudio.Views
{
    partial class AboutPage
    {
        private StackPanel LayoutRoot;

        private TextBlock TitleText;

        private TextBlock AboutText;

        private TextBlock VersionText;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio;component/Views/AboutPage.xaml", UriKind.Relative));
            this.LayoutRoot = (StackPanel)this.FindName("LayoutRoot");
            this.TitleText = (TextBlock)this.FindName("TitleText");
            this.AboutText = (TextBlock)this.FindName("AboutText");
            this.VersionText = (TextBlock)this.FindName("VersionText");
        }
    }
}
