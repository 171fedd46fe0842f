using Lumia.CameraApp.Pages;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp
{
    /// <summary>
    /// The camera app: on launch the root frame shows the camera page.
    /// </summary>
    public sealed class App : Application
    {
        public static readonly string Version = typeof(App).Assembly.GetName().Version.ToString();

        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            var rootFrame = new Frame();
            Window.Current.Content = rootFrame;
            rootFrame.Navigate(typeof(CameraPage), args.Arguments);
            Window.Current.Activate();
        }
    }
}
