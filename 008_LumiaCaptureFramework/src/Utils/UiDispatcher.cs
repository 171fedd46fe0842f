using System.Collections.Generic;
using Windows.ApplicationModel.Core;
using Windows.UI.Core;

namespace Lumia.CaptureFramework.Utils
{
    /// <summary>
    /// Runs dispatched procedures on the UI thread through its CoreDispatcher. While deactivated (and
    /// before the first Activate) they are kept, and they run in order on the next Activate.
    /// </summary>
    public class UiDispatcher : IUiDispatcher
    {
        private readonly object m_mutex = new object();
        private readonly List<DispatchedHandler> m_pending = new List<DispatchedHandler>();
        private CoreDispatcher m_dispatcher;

        public void Dispatch(DispatchedHandler action)
        {
            CoreDispatcher dispatcher;
            lock (m_mutex)
            {
                dispatcher = m_dispatcher;
                if (dispatcher == null)
                {
                    m_pending.Add(action);
                    return;
                }
            }

            var ignored = dispatcher.RunAsync(CoreDispatcherPriority.Normal, action);
        }

        /// <summary>
        /// Takes the dispatcher of the main view's UI thread and sends it what was kept.
        /// </summary>
        public void Activate()
        {
            CoreDispatcher dispatcher = CoreApplication.MainView.CoreWindow.Dispatcher;
            lock (m_mutex)
            {
                m_dispatcher = dispatcher;
                foreach (DispatchedHandler action in m_pending)
                {
                    var ignored = dispatcher.RunAsync(CoreDispatcherPriority.Normal, action);
                }
                m_pending.Clear();
            }
        }

        public void Deactivate()
        {
            lock (m_mutex)
            {
                m_dispatcher = null;
            }
        }
    }
}
