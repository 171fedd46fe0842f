// Stand-in for the Silverlight UI thread's dispatcher (System.Windows.Threading, System.Windows.Deployment): the host's UI loop.
using System.Windows.Host;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        private readonly UiLoop m_loop;

        private Dispatcher(UiLoop loop)
        {
            m_loop = loop;
        }

        internal static Dispatcher Current
        {
            get { return new Dispatcher(UiLoop.Current); }
        }

        public bool CheckAccess()
        {
            return m_loop.HasThreadAccess;
        }

        /// <summary>
        /// Runs the action on the UI loop, after the work already posted.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            m_loop.Post(a);
        }
    }
}

namespace System.Windows
{
    public sealed class Deployment
    {
        private Deployment()
        {
        }

        public static Deployment Current { get; } = new Deployment();

        public Threading.Dispatcher Dispatcher
        {
            get { return Threading.Dispatcher.Current; }
        }
    }
}
