using System;
using System.Threading;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// The abstract base class that a task class inherits from.
    /// </summary>
    public abstract class CameraTask : ICameraTask
    {
        private readonly Object m_mutex = new object();

        private EventHandler<CameraTaskEventArgs> done;

        /// <summary>
        /// Signaled when the task is done (or failed, or was cancelled).
        /// </summary>
        public event EventHandler<CameraTaskEventArgs> Done
        {
            // Lock-free add: the combined delegate is only stored if no other thread changed the
            // field in between, otherwise the loop retries with the newer value, so concurrent
            // subscriptions are never lost.
            add
            {
                EventHandler<CameraTaskEventArgs> originalHandler = done;
                EventHandler<CameraTaskEventArgs> comparand;

                do
                {
                    comparand = originalHandler;
                    EventHandler<CameraTaskEventArgs> newHandler = (EventHandler<CameraTaskEventArgs>)System.Delegate.Combine(comparand, value);
                    originalHandler = Interlocked.CompareExchange<EventHandler<CameraTaskEventArgs>>(ref done, newHandler, comparand);
                }
                while (originalHandler != comparand);
            }
            // Same compare-and-swap loop as add; removing a handler that was never added leaves
            // the list unchanged and the loop ends after one pass.
            remove
            {
                EventHandler<CameraTaskEventArgs> originalHandler =  done;
                EventHandler<CameraTaskEventArgs> comparand;

                do
                {
                    comparand = originalHandler;
                    EventHandler<CameraTaskEventArgs> newHandler = (EventHandler<CameraTaskEventArgs>)System.Delegate.Remove(comparand, value);
                    originalHandler = Interlocked.CompareExchange<EventHandler<CameraTaskEventArgs>>(ref done, newHandler, comparand);
                }
                while (originalHandler != comparand);
            }
        }

        /// <summary>
        /// Task is a UI task.
        /// </summary>
        public bool IsUiTask { get; protected set; }

        /// <summary>
        /// If true, the task is mergeable.
        /// </summary>
        public bool IsMergeable { get; set; }

        /// <summary>
        /// Cancel the task.
        /// </summary>
        public virtual void Cancel()
        {
        }

        /// <summary>
        /// Run the task.
        /// </summary>
        /// <returns>Task object.</returns>
        public abstract Task RunAsync();

        /// <summary>
        /// The camera.
        /// </summary>
        protected Cameras.ICamera Camera { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="camera">The camera</param>
        protected CameraTask(Cameras.ICamera camera)
        {
            // May be null; derived tasks that read Camera must handle that themselves.
            Camera = camera;
        }

        /// <summary>
        /// Raise Done-signal for a task that was not cancelled.
        /// </summary>
        /// <param name="succeeded">Defines whether the task was run successfully.</param>
        protected void OnDone(bool succeeded)
        {
            OnDone(succeeded, false);
        }

        /// <summary>
        /// Raise Done-signal.
        /// </summary>
        /// <param name="succeeded">Defines whether the task was run successfully.</param>
        /// <param name="cancelled">Defines whether the task was cancelled.</param>
        protected void OnDone(bool succeeded, bool cancelled)
        {
            // The field is read twice here, so a handler removed on another thread between the
            // check and the call can leave a null delegate to invoke.
            if (this.done != null)
            {
                // The constructor arguments are overwritten on the next two lines; only succeeded
                // and cancelled decide what subscribers see.
                var args = new CameraTaskEventArgs(true, false);
                args.Succeeded = succeeded;
                args.Cancelled = cancelled;
                this.done(this, args);
            }
        }
    }
}
