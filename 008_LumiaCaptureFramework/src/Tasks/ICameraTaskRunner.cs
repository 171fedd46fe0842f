using System;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Runs queued ICameraTask items in order. Enqueue adds to the queue, CancelTasks cancels
    /// pending work, and WaitTasks blocks the caller until the queue has drained.
    /// </summary>
    public interface ICameraTaskRunner : IDisposable
    {
        void Enqueue(ICameraTask task);

        void CancelTasks();

        void WaitTasks();
    }
}
