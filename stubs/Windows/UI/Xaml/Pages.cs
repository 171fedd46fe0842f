// Stand-in for the Windows Runtime pages and navigation (Windows.UI.Xaml.Controls, Windows.UI.Xaml.Navigation).
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml.Controls
{
    public class Page : UserControl
    {
        private AppBar m_bottomAppBar;

        public Frame Frame { get; internal set; }

        /// <summary>
        /// Whether the frame keeps this page to show again, instead of making a new one.
        /// </summary>
        public NavigationCacheMode NavigationCacheMode { get; set; }

        /// <summary>
        /// The bar at the bottom of the page, over its content.
        /// </summary>
        public AppBar BottomAppBar
        {
            get { return m_bottomAppBar; }
            set
            {
                DetachChild(m_bottomAppBar);
                m_bottomAppBar = value;
                AttachChild(value);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return m_bottomAppBar != null ? base.VisualChildren.Append(m_bottomAppBar) : base.VisualChildren; }
        }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatingFrom(new NavigatingCancelEventArgs(e.NavigationMode));
            OnNavigatedFrom(e);
        }
    }

    /// <summary>
    /// Shows one page at a time; each navigation makes a new page, and going back makes the previous
    /// page's type again with its parameter, except for a page kept by its cache mode, which is
    /// shown again.
    /// </summary>
    public class Frame : ContentControl
    {
        private readonly Dictionary<Type, Page> m_cache = new Dictionary<Type, Page>();
        private PageStackEntry m_current;

        public IList<PageStackEntry> BackStack { get; } = new List<PageStackEntry>();

        public bool CanGoBack
        {
            get { return BackStack.Count > 0; }
        }

        public bool Navigate(Type sourcePageType)
        {
            return Navigate(sourcePageType, null);
        }

        public bool Navigate(Type sourcePageType, object parameter)
        {
            if (m_current != null)
            {
                BackStack.Add(m_current);
            }
            Show(new NavigationEventArgs(sourcePageType, parameter, NavigationMode.New));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
            {
                throw new InvalidOperationException("Nothing to go back to.");
            }
            var previous = BackStack[BackStack.Count - 1];
            BackStack.RemoveAt(BackStack.Count - 1);
            Show(new NavigationEventArgs(previous.SourcePageType, previous.Parameter, NavigationMode.Back));
        }

        private void Show(NavigationEventArgs e)
        {
            var old = Content as Page;
            if (old != null)
            {
                old.NavigatedFrom(e);
            }
            Page page;
            if (!m_cache.TryGetValue(e.SourcePageType, out page))
            {
                page = (Page)Activator.CreateInstance(e.SourcePageType);
                if (page.NavigationCacheMode != NavigationCacheMode.Disabled)
                {
                    m_cache[e.SourcePageType] = page;
                }
            }
            page.Frame = this;
            m_current = new PageStackEntry(e.SourcePageType, e.Parameter);
            Content = page;
            page.NavigatedTo(e);
        }
    }

    /// <summary>
    /// A bar of a phone's app-bar height at the bottom of its page.
    /// </summary>
    public class AppBar : ContentControl
    {
        public AppBar()
        {
            Height = 72;
            VerticalAlignment = VerticalAlignment.Bottom;
        }
    }

    public sealed class PageStackEntry
    {
        internal PageStackEntry(Type sourcePageType, object parameter)
        {
            SourcePageType = sourcePageType;
            Parameter = parameter;
        }

        public Type SourcePageType { get; }

        public object Parameter { get; }
    }

    /// <summary>
    /// Shows a camera's preview; nothing is drawn here.
    /// </summary>
    public class CaptureElement : FrameworkElement
    {
        public Windows.Media.Capture.MediaCapture Source { get; set; }
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public enum NavigationCacheMode
    {
        Disabled,
        Required,
        Enabled,
    }

    public enum NavigationMode
    {
        New,
        Back,
        Forward,
        Refresh,
    }

    public sealed class NavigatingCancelEventArgs
    {
        internal NavigatingCancelEventArgs(NavigationMode navigationMode)
        {
            NavigationMode = navigationMode;
        }

        public NavigationMode NavigationMode { get; }
    }

    public sealed class NavigationEventArgs
    {
        internal NavigationEventArgs(Type sourcePageType, object parameter, NavigationMode navigationMode)
        {
            SourcePageType = sourcePageType;
            Parameter = parameter;
            NavigationMode = navigationMode;
        }

        public Type SourcePageType { get; }

        public object Parameter { get; }

        public NavigationMode NavigationMode { get; }
    }
}
