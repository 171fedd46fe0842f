using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// Base class for lenses. Subclasses provide the lifecycle methods and raise the capture events
    /// through the Trigger helpers.
    /// </summary>
    public abstract class Lens : ILens, IDisposable
    {
        /// <summary>
        /// An event triggered when starting capture.
        /// </summary>
        public event EventHandler CaptureStarting;

        /// <summary>
        /// An event triggered when capturing has been started.
        /// </summary>
        public event EventHandler CaptureStarted;

        /// <summary>
        /// An event triggered when capturing has been stopped.
        /// </summary>
        public event EventHandler CaptureStopped;

        public ICamera Camera { get; set; }

        public Resolution CaptureResolution { get; set; }

        public abstract Task InitializeAsync();

        public abstract Task StartCapturingAsync();

        public abstract Task StopCapturingAsync();

        public abstract Task UnloadAsync();

        protected void TriggerCaptureStartingEvent(EventArgs args)
        {
            // Handlers run on a thread-pool thread, not the caller's thread. They may also run
            // after the triggering method has returned, so a handler that touches UI must dispatch
            // back itself.
            Task.Run(() =>
            {
                // The delegate is copied first so that an unsubscribe between the null check and
                // the invoke cannot cause a null call.
                var ev = CaptureStarting;

                if (ev != null)
                {
                    ev(this, args);
                }
            });
        }

        protected void TriggerCaptureStartedEvent()
        {
            Task.Run(() =>
            {
                var ev = CaptureStarted;

                if (ev != null)
                {
                    // CaptureStarted and CaptureStopped pass null as the event args, not
                    // EventArgs.Empty.
                    ev(this, null);
                }
            });
        }

        protected void TriggerCaptureStoppedEvent()
        {
            Task.Run(() =>
            {
                var ev = CaptureStopped;

                if (ev != null)
                {
                    ev(this, null);
                }
            });
        }

        public abstract void Dispose();
    }
}
