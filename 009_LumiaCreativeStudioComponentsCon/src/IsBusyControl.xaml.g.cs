using System;
using System.Windows;
using System.Windows.Controls;
using Lumia.CreativeStudio.ViewModel.IoC;

namespace Lumia.CreativeStudio.Components.Controls
{
    partial class IsBusyControl : InjectableUserControl
    {
        private Grid IsBusyOverlay;

        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }

            this._contentLoaded = true;

            Application.LoadComponent(this, new Uri("/Lumia.CreativeStudio.Components.Controls;component/IsBusyControl.xaml", UriKind.Relative));
            this.IsBusyOverlay = (Grid)this.FindName("IsBusyOverlay");
        }
    }
}
