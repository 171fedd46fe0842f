using System;
using Lumia.CameraApp.Native;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Raises CallActivated on an incoming call and restarts the native handler if alerting fails.
    /// </summary>
    public class CallMonitor : ICallMonitor
    {
        public event EventHandler CallActivated;
        private CallHandler m_callHandler;
        private bool m_isActive;

        public bool IsCallActive
        {
            get
            {
                bool isCallActive = false;

                try
                {
                    // Any native error reads as no active call; before Load, or if Load failed,
                    // the handler is null and this returns false.
                    isCallActive = m_callHandler != null && m_callHandler.IsCallActive();
                }
                catch (Exception) { }

                return isCallActive;
            }
        }

        public void Load()
        {
            try
            {
                m_callHandler = new CallHandler();
                m_callHandler.Load();
            }
            catch (Exception) { }
        }

        public void Unload()
        {
            try
            {
                m_callHandler.Unload();
            }
            catch (Exception) { }
        }

        public void Activate()
        {
            try
            {
                // Calling Activate twice subscribes twice and raises CallActivated twice per call.
                m_callHandler.IncomingCallAlertEvent += CallHandler_IncomingCallAlertEvent;
                m_callHandler.IncomingCallAlertFailureEvent += CallHandler_IncomingCallAlertFailureEvent;

                m_isActive = true;
            }
            catch (Exception) { }
        }

        public void Deactivate()
        {
            try
            {
                m_isActive = false;

                m_callHandler.IncomingCallAlertEvent -= CallHandler_IncomingCallAlertEvent;
                m_callHandler.IncomingCallAlertFailureEvent -= CallHandler_IncomingCallAlertFailureEvent;
            }
            catch (Exception) { }
        }

        private void CallHandler_IncomingCallAlertEvent()
        {
            if (CallActivated != null)
            {
                CallActivated(this, null);
            }
        }

        private void CallHandler_IncomingCallAlertFailureEvent()
        {
            // Capture the flag before Deactivate clears it, so the restart below knows whether to
            // resubscribe.
            bool wasActive = m_isActive;

            if (wasActive)
            {
                // Unsubscribe from the old handler before it is replaced, otherwise its events
                // stay wired to this monitor.
                Deactivate();
            }

            // Recreate the handler after a failure; Load replaces m_callHandler with a fresh
            // instance, so the old one must be unloaded first.
            Unload();
            Load();

            if (wasActive)
            {
                Activate();
            }
        }
    }
}
