// Stand-in for the UI framework's timer, shared by the Windows Runtime (Windows.UI.Xaml) and the Silverlight (System.Windows.Threading) stand-ins.
using System;
#if SILVERLIGHT
using UiLoop = System.Windows.Host.UiLoop;
#else
using UiLoop = Windows.UI.Xaml.Host.UiLoop;
#endif

#if SILVERLIGHT
namespace System.Windows.Threading
#else
namespace Windows.UI.Xaml
#endif
{
    /// <summary>
    /// Ticks on the UI loop every interval while started.
    /// </summary>
    public class DispatcherTimer
    {
        private object m_timer;

#if SILVERLIGHT
        public event EventHandler Tick;
#else
        public event EventHandler<object> Tick;
#endif

        public TimeSpan Interval { get; set; }

        public bool IsEnabled
        {
            get { return m_timer != null; }
        }

        public void Start()
        {
            Stop();
            m_timer = UiLoop.Current.AddTimer((long)Interval.TotalMilliseconds, OnTick);
        }

        public void Stop()
        {
            if (m_timer != null)
            {
                UiLoop.Current.RemoveTimer(m_timer);
                m_timer = null;
            }
        }

        private void OnTick()
        {
            // The timer repeats until stopped.
            m_timer = UiLoop.Current.AddTimer((long)Interval.TotalMilliseconds, OnTick);
#if SILVERLIGHT
            Tick?.Invoke(this, EventArgs.Empty);
#else
            Tick?.Invoke(this, null);
#endif
        }
    }
}
