using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Utils;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Runs queued tasks one at a time, in the order they were queued, on a worker of its own; tasks
    /// whose IsUiTask is set run through the UI dispatcher. A task counts as finished when its RunAsync
    /// completes, not when it raises Done, because some tasks never raise it. A task that throws is
    /// dropped and the next one runs.
    /// </summary>
    public class CameraTaskRunner : ICameraTaskRunner
    {
        private readonly object m_mutex = new object();
        private readonly List<ICameraTask> m_queue = new List<ICameraTask>();
        private readonly IUiDispatcher m_dispatcher;
        private ICameraTask m_running;
        private bool m_working;
        private bool m_disposed;

        public CameraTaskRunner(IUiDispatcher dispatcher)
        {
            m_dispatcher = dispatcher;
        }

        /// <summary>
        /// A mergeable task supersedes the mergeable tasks of its own kind still waiting in the queue:
        /// they are dropped and never run, and it takes its place at the end.
        /// </summary>
        public void Enqueue(ICameraTask task)
        {
            lock (m_mutex)
            {
                if (m_disposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }

                if (task.IsMergeable)
                {
                    m_queue.RemoveAll(queued => queued.IsMergeable && queued.GetType() == task.GetType());
                }
                m_queue.Add(task);

                if (!m_working)
                {
                    m_working = true;
                    Task.Run(RunQueueAsync);
                }
            }
        }

        /// <summary>
        /// Cancels the waiting tasks, which are dropped, and the running one.
        /// </summary>
        public void CancelTasks()
        {
            List<ICameraTask> cancelled;
            lock (m_mutex)
            {
                cancelled = new List<ICameraTask>(m_queue);
                m_queue.Clear();
                if (m_running != null)
                {
                    cancelled.Add(m_running);
                }
            }

            foreach (ICameraTask task in cancelled)
            {
                task.Cancel();
            }
        }

        /// <summary>
        /// Blocks until the queue is empty and no task runs. Called on the UI thread while a UI task
        /// waits, it would never return.
        /// </summary>
        public void WaitTasks()
        {
            lock (m_mutex)
            {
                while (m_working)
                {
                    Monitor.Wait(m_mutex);
                }
            }
        }

        public void Dispose()
        {
            lock (m_mutex)
            {
                m_disposed = true;
            }
            CancelTasks();
        }

        private async Task RunQueueAsync()
        {
            while (true)
            {
                ICameraTask task;
                lock (m_mutex)
                {
                    if (m_queue.Count == 0)
                    {
                        m_running = null;
                        m_working = false;
                        Monitor.PulseAll(m_mutex);
                        return;
                    }
                    task = m_queue[0];
                    m_queue.RemoveAt(0);
                    m_running = task;
                }

                try
                {
                    if (task.IsUiTask)
                    {
                        await RunOnUiAsync(task);
                    }
                    else
                    {
                        await task.RunAsync();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private Task RunOnUiAsync(ICameraTask task)
        {
            var done = new TaskCompletionSource<object>();
            m_dispatcher.Dispatch(async () =>
            {
                try
                {
                    await task.RunAsync();
                    done.SetResult(null);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }
}
