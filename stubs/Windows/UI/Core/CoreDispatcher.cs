// Stand-in for the Windows Runtime UI thread objects (Windows.UI.Core, Windows.ApplicationModel.Core).
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Core
{
    public delegate void DispatchedHandler();

    public enum CoreDispatcherPriority
    {
        Low = -1,
        Normal = 0,
        High = 1,
    }

    public sealed class CoreDispatcher
    {
        private readonly Xaml.Host.UiLoop m_loop;

        private CoreDispatcher(Xaml.Host.UiLoop loop)
        {
            m_loop = loop;
        }

        internal static CoreDispatcher Current
        {
            get { return new CoreDispatcher(Xaml.Host.UiLoop.Current); }
        }

        public bool HasThreadAccess
        {
            get { return m_loop.HasThreadAccess; }
        }

        /// <summary>
        /// Runs the handler on the UI thread's loop; the action completes after it ran.
        /// </summary>
        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            // The priority is ignored here, whereas Windows Runtime orders queued work by it.
            var done = new TaskCompletionSource<object>();
            m_loop.Post(() =>
            {
                try
                {
                    agileCallback();
                    done.SetResult(null);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return new TaskAsyncInfo<object>(done.Task);
        }
    }

    public sealed class CoreWindow
    {
        internal CoreWindow()
        {
        }

        public Rect Bounds
        {
            get { return new Rect(0, 0, Xaml.Host.Layout.WindowWidth, Xaml.Host.Layout.WindowHeight); }
        }

        public CoreDispatcher Dispatcher
        {
            get { return CoreDispatcher.Current; }
        }
    }
}

namespace Windows.ApplicationModel.Core
{
    public sealed class CoreApplicationView
    {
        internal CoreApplicationView()
        {
        }

        public Windows.UI.Core.CoreWindow CoreWindow { get; } = new Windows.UI.Core.CoreWindow();
    }

    public static class CoreApplication
    {
        public static CoreApplicationView MainView { get; } = new CoreApplicationView();
    }
}
