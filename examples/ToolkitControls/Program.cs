using Lumia.AppTk.UserControls;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace ToolkitControls
{
    /// <summary>
    /// Plays the host's part for the toolkit's three controls: one page with a banner, an item
    /// selector and an image button, run by the headless host's commands.
    /// </summary>
    public static class Program
    {
        private static void Main()
        {
            Application.Start(p => new ExampleApp());
        }
    }

    public sealed class ExampleApp : Application
    {
        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            var frame = new Frame();
            Window.Current.Content = frame;
            frame.Navigate(typeof(ControlsPage));
        }
    }

    public sealed class ControlsPage : Page
    {
        public ControlsPage()
        {
            var banner = new Banner { Name = "Banner", Text = "Pick an item" };
            var selector = new ItemSelector { Name = "Selector", ItemCount = 4, Height = 48 };
            var button = new ImageButton { Name = "Button", Content = "show banner" };
            button.Click += (s, e) => banner.Show();
            selector.OnValueChangeEnded += (s, e) => banner.Text = "item " + e.NewValue;
            selector.OnItemStateChanged += (s, e) => banner.Text = "item " + e.Number + (e.State ? " checked" : " unchecked");
            Content = new StackPanel { Children = { banner, selector, button } };
        }
    }
}
