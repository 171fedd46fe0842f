using System.Threading;

namespace Lumia.CameraApp.Models
{
    public class SessionTracker : ISessionTracker
    {
        private static SessionTracker m_instance;
        private object m_sessionMutex;
        private CountdownEvent m_sessionCount;
        private ManualResetEvent m_freeSlotWaitHandle;

        public static SessionTracker Instance
        {
            get
            {
                // Lazy creation is not synchronized; concurrent first access could create two
                // instances.
                if (m_instance == null)
                {
                    m_instance = new SessionTracker();
                }
                return m_instance;
            }
        }

        public int MaxSessionsCount { get; set; }

        public void AcquireSession()
        {
            lock (m_sessionMutex)
            {
                // The CountdownEvent starts at 1, so CurrentCount is the number of active sessions
                // plus one.
                m_sessionCount.AddCount();
                if (m_sessionCount.CurrentCount > MaxSessionsCount)
                {
                    // Once the count exceeds MaxSessionsCount, later acquirers block on the
                    // handle. A caller that has already added its count still waits here.
                    m_freeSlotWaitHandle.Reset();
                }
            }
            // Waits outside the lock so ReleaseSession can take the lock and set the handle.
            m_freeSlotWaitHandle.WaitOne();
        }

        public void ReleaseSession()
        {
            lock (m_sessionMutex)
            {
                m_sessionCount.Signal();
                if (m_sessionCount.CurrentCount <= MaxSessionsCount)
                {
                    m_freeSlotWaitHandle.Set();
                }
            }
        }

        /// <summary>
        /// Removes the initial count and waits up to timeout milliseconds (default 7000) for every
        /// session to release. If the wait times out, the initial count is restored and the guards
        /// are kept, so releases of sessions still running reach the same counter.
        /// </summary>
        public void WaitSessions(int timeout = 7000)
        {
            lock (m_sessionMutex)
            {
                m_sessionCount.Signal();
            }
            if (!m_sessionCount.Wait(timeout))
            {
                lock (m_sessionMutex)
                {
                    if (m_sessionCount.TryAddCount())
                    {
                        return;
                    }
                }
            }
            ResetGuards();
        }

        private SessionTracker()
        {
            MaxSessionsCount = 100;
            ResetGuards();
        }

        private void ResetGuards()
        {
            m_sessionMutex = new object();
            m_sessionCount = new CountdownEvent(1);
            m_freeSlotWaitHandle = new ManualResetEvent(true);
        }
    }
}
