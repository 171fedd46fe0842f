// Stand-in for the phone's application bar and system tray (Microsoft.Phone.Shell): the host's show lists the bar's items and tap presses one by its text.
#pragma warning disable CS0067 // The bar's menu is never opened by a finger here.
using System;
using System.Collections;
using System.Linq;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode
    {
        Default,
        Minimized,
    }

    public sealed class ApplicationBarStateChangedEventArgs : EventArgs
    {
        public bool IsMenuVisible { get; internal set; }
    }

    public interface IApplicationBar
    {
        event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;

        bool IsVisible { get; set; }

        ApplicationBarMode Mode { get; set; }

        Color ForegroundColor { get; set; }

        Color BackgroundColor { get; set; }

        IList Buttons { get; }

        IList MenuItems { get; }
    }

    /// <summary>
    /// An opaque bar: the page lies above it while it shows.
    /// </summary>
    public sealed class ApplicationBar : IApplicationBar
    {
        private bool m_isVisible = true;
        private ApplicationBarMode m_mode;

        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;

        public bool IsVisible
        {
            get { return m_isVisible; }
            set
            {
                m_isVisible = value;
                System.Windows.Host.Layout.Invalidate();
            }
        }

        public ApplicationBarMode Mode
        {
            get { return m_mode; }
            set
            {
                m_mode = value;
                System.Windows.Host.Layout.Invalidate();
            }
        }

        public Color ForegroundColor { get; set; }

        public Color BackgroundColor { get; set; }

        public IList Buttons { get; } = new ArrayList();

        public IList MenuItems { get; } = new ArrayList();
    }

    public interface IApplicationBarMenuItem
    {
        bool IsEnabled { get; set; }
    }

    /// <summary>
    /// A menu item of the bar: its text, and its click while it is enabled.
    /// </summary>
    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
        }

        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        internal void OnClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }

    public sealed class ProgressIndicator
    {
        public bool IsVisible { get; set; }

        public bool IsIndeterminate { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// The strip at the top of the screen, with the app's progress indicator.
    /// </summary>
    public static class SystemTray
    {
        public static ProgressIndicator ProgressIndicator { get; set; }
    }

    /// <summary>
    /// The host's view of a page's application bar.
    /// </summary>
    internal static class ApplicationBars
    {
        /// <summary>
        /// The bar as lines for the host's show: each button and menu item by its text.
        /// </summary>
        internal static string Describe(IApplicationBar bar)
        {
            if (bar == null || !bar.IsVisible)
            {
                return null;
            }
            var items = bar.Buttons.Cast<ApplicationBarMenuItem>().Select(item => "button " + Item(item))
                .Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(item => "menu " + Item(item)));
            return "application bar: " + string.Join(", ", items);
        }

        /// <summary>
        /// Presses the bar's enabled item of that text; what it did, or null when none has it.
        /// </summary>
        internal static string Press(IApplicationBar bar, string text)
        {
            var item = bar != null && bar.IsVisible
                ? bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>()).FirstOrDefault(i => i.Text == text)
                : null;
            if (item == null)
            {
                return null;
            }
            if (!item.IsEnabled)
            {
                return "\"" + text + "\" is disabled";
            }
            item.OnClick();
            return "pressed \"" + text + "\" on the application bar";
        }

        private static string Item(ApplicationBarMenuItem item)
        {
            return "\"" + item.Text + "\"" + (item.IsEnabled ? string.Empty : " (disabled)");
        }
    }
}
