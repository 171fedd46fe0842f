using System.Windows;
using System.Windows.Media;
using Lumia.CreativeStudio.L10n.Resx;
using Lumia.CreativeStudio.Model;
using Lumia.CreativeStudio.ViewModel.IoC;
using Microsoft.Phone.Controls;

namespace Lumia.CreativeStudio
{
    /// <summary>
    /// The photo editor: its container and its root frame, which maps the launch URIs of other
    /// apps' edit requests to the editor page.
    /// </summary>
    public sealed class App : Application, IContainerProvider
    {
        public App()
        {
            Resources.Add(UiResources.ApplicationBarForegroundKey, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));
            Resources.Add(UiResources.ApplicationBarBackgroundKey, Color.FromArgb(0xCC, 0x1F, 0x1F, 0x1F));
            Resources.Add(UiResources.DepthOfFieldBackgroundScribbleColor, Color.FromArgb(0xFF, 0xFF, 0x00, 0xFF));
            Resources.Add(UiResources.DepthOfFieldForegroundScribbleColor, Color.FromArgb(0xFF, 0x00, 0xFF, 0x00));
            RootFrame = new PhoneApplicationFrame { UriMapper = new CustomUriMapper() };
            RootVisual = RootFrame;
        }

        public static PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Whether the app was reactivated after the phone ended its process.
        /// </summary>
        public static bool WasTombstoned { get; set; }

        public Container Container { get; } = new Container();
    }
}
