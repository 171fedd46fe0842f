using System;
using System.Threading.Tasks;
using Lumia.TracingLib;
using Lumia.TracingLib.Native;
using Lumia.CaptureFramework.Cameras;
using Windows.Foundation;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Sets the focus point, then runs a focus operation that Cancel can stop while it is in
    /// flight.
    /// </summary>
    public class CameraFocusStartTask : CameraTask
    {
        #region Fields

        private Windows.Foundation.Point? m_pos;
        private Windows.Foundation.IAsyncAction m_action = null;
        private readonly object m_mutex = new object();
        private volatile bool m_cancelled = false;

        #endregion

        #region Constructors

        public CameraFocusStartTask(ICamera camera, Windows.Foundation.Point? position)
            : base(camera)
        {
            m_pos = position;
        }

        #endregion

        #region CameraTask Members

        public override async Task RunAsync()
        {
            bool success = true;
            // A task cancelled before it starts skips the camera and reports cancelled.
            if (!m_cancelled)
            {
                try
                {
                    TimestampCollector.Add("Camera.FocusAsync +");

                    await Camera.SetFocusPointAsync(m_pos);

                    Tracer.Enter("FocusControl.FocusAsync");
                    // The action is stored under the lock so Cancel sees either null or the
                    // running action, never a half-set field.
                    lock (m_mutex)
                    {
                        m_action = Camera.FocusAsync();
                    }
                    await m_action;
                    Tracer.Exit("FocusControl.FocusAsync");

                    TimestampCollector.Add("Camera.FocusAsync -");
                }
                catch (Exception)
                {
                    success = false;
                }
            }

            // Cancellation overrides success: a focus that finished after Cancel still reports
            // cancelled, not success.
            OnDone(success && !m_cancelled, m_cancelled);
        }

        public override void Cancel()
        {
            // Set before taking the lock so RunAsync sees it even if the action has not been
            // created yet.
            m_cancelled = true;
            lock (m_mutex)
            {
                if (m_action != null)
                {
                    m_action.Cancel();
                }
            }
        }
        #endregion
    }
}
