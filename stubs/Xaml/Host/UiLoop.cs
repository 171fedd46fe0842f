// Part of the UI stand-in: the dispatcher loop of the UI thread.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

#if SILVERLIGHT
namespace System.Windows.Host
#else
namespace Windows.UI.Xaml.Host
#endif
{
    /// <summary>
    /// Runs posted work and due timers, in order, on the thread that runs it.
    /// </summary>
    internal sealed class UiLoop
    {
        private sealed class Timer
        {
            public long Due;
            public Action Tick;
        }

        private static UiLoop s_current = new UiLoop();

        private readonly Queue<Action> m_queue = new Queue<Action>();
        private readonly List<Timer> m_timers = new List<Timer>();
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private bool m_stopped;

        public static UiLoop Current
        {
            get { return s_current; }
        }

        public Thread Thread { get; private set; }

        /// <summary>
        /// Milliseconds since the loop was made.
        /// </summary>
        public long Now
        {
            get { return m_clock.ElapsedMilliseconds; }
        }

        /// <summary>
        /// Starts a new loop for the calling thread, and makes it the current one.
        /// </summary>
        public static UiLoop Begin()
        {
            s_current = new UiLoop { Thread = Thread.CurrentThread };
            SynchronizationContext.SetSynchronizationContext(new LoopContext(s_current));
            return s_current;
        }

        public bool HasThreadAccess
        {
            get { return Thread == null || Thread == Thread.CurrentThread; }
        }

        public void Post(Action action)
        {
            lock (m_queue)
            {
                m_queue.Enqueue(action);
                Monitor.PulseAll(m_queue);
            }
        }

        /// <summary>
        /// Runs the action now on the loop's thread, else posts it there.
        /// </summary>
        public void Invoke(Action action)
        {
            if (HasThreadAccess)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        public object AddTimer(long dueInMilliseconds, Action tick)
        {
            var timer = new Timer { Due = Now + dueInMilliseconds, Tick = tick };
            lock (m_queue)
            {
                m_timers.Add(timer);
                Monitor.PulseAll(m_queue);
            }
            return timer;
        }

        public void RemoveTimer(object timer)
        {
            lock (m_queue)
            {
                m_timers.Remove((Timer)timer);
            }
        }

        public void Stop()
        {
            lock (m_queue)
            {
                m_stopped = true;
                Monitor.PulseAll(m_queue);
            }
        }

        /// <summary>
        /// Runs until Stop, or until done holds when given; idle is called whenever no work is
        /// waiting, and returns whether it did some.
        /// </summary>
        public void Run(Func<bool> idle, Func<bool> done = null)
        {
            while (done == null || !done())
            {
                Action next = null;
                lock (m_queue)
                {
                    if (m_stopped)
                    {
                        return;
                    }
                    if (m_queue.Count > 0)
                    {
                        next = m_queue.Dequeue();
                    }
                    else
                    {
                        var due = m_timers.Find(timer => timer.Due <= Now);
                        if (due != null)
                        {
                            m_timers.Remove(due);
                            next = due.Tick;
                        }
                    }
                }
                if (next != null)
                {
                    try
                    {
                        next();
                    }
                    catch (Exception e)
                    {
                        // What the app leaves unhandled is reported, and the loop goes on.
                        Console.Error.WriteLine("unhandled exception: " + e);
                    }
                    continue;
                }
                if (idle())
                {
                    continue;
                }
                lock (m_queue)
                {
                    if (m_queue.Count == 0 && !m_stopped)
                    {
                        long wait = 50;
                        foreach (var timer in m_timers)
                        {
                            wait = Math.Min(wait, Math.Max(0, timer.Due - Now));
                        }
                        Monitor.Wait(m_queue, (int)wait);
                    }
                }
            }
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly UiLoop m_loop;

            public LoopContext(UiLoop loop)
            {
                m_loop = loop;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                m_loop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (m_loop.HasThreadAccess)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    m_loop.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
