using System.Collections.Generic;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Pages
{
    /// <summary>
    /// The camera screen: the viewfinder, and the capture button whose wheel switches between video
    /// (below) and photo.
    /// </summary>
    public sealed partial class CameraPage : Page
    {
        public CameraPage()
        {
            this.InitializeComponent();
            CaptureButton.SetModes(new List<string> { "/Assets/Video.png", "/Assets/Photo.png" });
            CaptureButton.SetMode(1);
        }
    }
}
