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

        /// <summary>
        /// Runs the action on this thread, then calls done there once the async work it started
        /// (its async void handlers, with all they await on this loop) is over.
        /// </summary>
        public void RunTracked(Action action, Action done)
        {
            var previous = SynchronizationContext.Current;
            var context = new LoopContext(this, done);
            SynchronizationContext.SetSynchronizationContext(context);
            context.OperationStarted();
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
                context.OperationCompleted();
            }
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

        /// <summary>
        /// Posts to the loop; one made for tracked work also counts the operations begun under it,
        /// and calls done when none is left.
        /// </summary>
        private sealed class LoopContext : SynchronizationContext
        {
            private readonly UiLoop m_loop;
            private readonly Action m_done;
            private int m_operations;

            public LoopContext(UiLoop loop, Action done = null)
            {
                m_loop = loop;
                m_done = done;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                if (m_done == null)
                {
                    m_loop.Post(() => d(state));
                    return;
                }
                // What the tracked work posts runs under this context too, so its own awaits
                // and handlers are tracked in turn.
                m_loop.Post(() =>
                {
                    var previous = Current;
                    SetSynchronizationContext(this);
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        SetSynchronizationContext(previous);
                    }
                });
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref m_operations);
            }

            public override void OperationCompleted()
            {
                if (Interlocked.Decrement(ref m_operations) == 0 && m_done != null)
                {
                    m_loop.Post(m_done);
                }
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
