// Stand-in for the Silverlight page navigation (System.Windows.Navigation, System.Windows.Controls.Page and Frame): pages are found by the address of their XAML.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New,
        Back,
        Forward,
        Refresh,
        Reset,
    }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri, NavigationMode navigationMode, object content)
        {
            Uri = uri;
            NavigationMode = navigationMode;
            Content = content;
        }

        public Uri Uri { get; }

        public NavigationMode NavigationMode { get; }

        public object Content { get; }
    }

    public sealed class NavigatingCancelEventArgs : CancelEventArgs
    {
        internal NavigatingCancelEventArgs(Uri uri, NavigationMode navigationMode)
        {
            Uri = uri;
            NavigationMode = navigationMode;
        }

        public Uri Uri { get; }

        public NavigationMode NavigationMode { get; }
    }

    /// <summary>
    /// Turns the address an app navigates to into the address of a page's XAML.
    /// </summary>
    public abstract class UriMapperBase
    {
        public abstract Uri MapUri(Uri uri);
    }

    /// <summary>
    /// The query string of the address a page was navigated to.
    /// </summary>
    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; }
    }

    /// <summary>
    /// A page's way to its frame.
    /// </summary>
    public sealed class NavigationService
    {
        private readonly Controls.Frame m_frame;

        internal NavigationService(Controls.Frame frame)
        {
            m_frame = frame;
        }

        public bool CanGoBack
        {
            get { return m_frame.CanGoBack; }
        }

        public bool Navigate(Uri source)
        {
            return m_frame.Navigate(source);
        }

        public void GoBack()
        {
            m_frame.GoBack();
        }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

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

        internal void NavigatingFrom(NavigatingCancelEventArgs e)
        {
            OnNavigatingFrom(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }
    }

    /// <summary>
    /// Shows one page at a time. An address names a page's XAML ("/Views/Page.xaml" in the app's
    /// assembly, "/Assembly;component/Views/Page.xaml" in another), mapped first by the frame's
    /// URI mapper; its query string goes to the page's navigation context. A new navigation makes
    /// a new page; the pages navigated from stay in the back stack and are shown again by going
    /// back.
    /// </summary>
    public class Frame : ContentControl
    {
        private readonly List<Tuple<Uri, Page>> m_backStack = new List<Tuple<Uri, Page>>();
        private Uri m_current;

        public UriMapperBase UriMapper { get; set; }

        public bool CanGoBack
        {
            get { return m_backStack.Count > 0; }
        }

        public bool Navigate(Uri source)
        {
            Uri mapped = UriMapper != null ? UriMapper.MapUri(source) : source;
            if (!Leave(mapped, NavigationMode.New))
            {
                return false;
            }
            var page = (Page)Activator.CreateInstance(PageType(mapped));
            if (Content is Page)
            {
                m_backStack.Add(Tuple.Create(m_current, (Page)Content));
            }
            Show(mapped, page, NavigationMode.New);
            return true;
        }

        /// <summary>
        /// The page shown is shown again, as when the app comes back from a chooser task.
        /// </summary>
        internal void ReturnFromTask()
        {
            if (Content is Page)
            {
                Show(m_current, (Page)Content, NavigationMode.Back);
            }
        }

        public void GoBack()
        {
            if (!CanGoBack)
            {
                throw new InvalidOperationException("Nothing to go back to.");
            }
            var previous = m_backStack[m_backStack.Count - 1];
            if (Leave(previous.Item1, NavigationMode.Back))
            {
                m_backStack.RemoveAt(m_backStack.Count - 1);
                Show(previous.Item1, previous.Item2, NavigationMode.Back);
            }
        }

        /// <summary>
        /// Tells the page shown that it is being left; false when it cancels.
        /// </summary>
        private bool Leave(Uri uri, NavigationMode mode)
        {
            var old = Content as Page;
            if (old == null)
            {
                return true;
            }
            var e = new NavigatingCancelEventArgs(uri, mode);
            old.NavigatingFrom(e);
            if (!e.Cancel)
            {
                old.NavigatedFrom(new NavigationEventArgs(uri, mode, null));
            }
            return !e.Cancel;
        }

        private void Show(Uri uri, Page page, NavigationMode mode)
        {
            m_current = uri;
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(QueryString(uri));
            Content = page;
            page.NavigatedTo(new NavigationEventArgs(uri, mode, page));
        }

        private static Dictionary<string, string> QueryString(Uri uri)
        {
            string text = uri.OriginalString;
            int question = text.IndexOf('?');
            return question < 0 ? new Dictionary<string, string>()
                : text.Substring(question + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(pair => pair.Split(new[] { '=' }, 2))
                    .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty);
        }

        /// <summary>
        /// The class that the page's XAML names.
        /// </summary>
        private static Type PageType(Uri uri)
        {
            string path = uri.OriginalString.Split('?')[0].TrimStart('/');
            Assembly assembly = Application.Current.GetType().Assembly;
            int component = path.IndexOf(";component/", StringComparison.Ordinal);
            if (component >= 0)
            {
                string name = path.Substring(0, component);
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.Load(name);
                path = path.Substring(component + ";component/".Length);
            }
            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new ArgumentException("No page " + path + " in " + assembly.GetName().Name + ".");
                }
                var xClass = XDocument.Load(stream).Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
                return assembly.GetType(xClass.Value, true);
            }
        }
    }
}
