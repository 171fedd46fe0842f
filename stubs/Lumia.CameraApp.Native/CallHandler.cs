// Stand-in for the camera app's native call state access (Lumia.CameraApp.Native): the phone's line, which the headless host's call command rings and its call end hangs up.
#pragma warning disable CS0067 // The phone's line here never fails, so the failure alert is never raised.
using Windows.Phone;

namespace Lumia.CameraApp.Native
{
    public delegate void CallAlertHandler();

    public sealed class CallHandler
    {
        private bool m_loaded;

        /// <summary>
        /// Raised, on the UI thread, when a call comes in while the handler is loaded.
        /// </summary>
        public event CallAlertHandler IncomingCallAlertEvent;

        /// <summary>
        /// Raised when the handler can no longer alert of calls; never, here.
        /// </summary>
        public event CallAlertHandler IncomingCallAlertFailureEvent;

        /// <summary>
        /// Starts listening to the phone's line.
        /// </summary>
        public void Load()
        {
            if (!m_loaded)
            {
                PhoneLine.Listen(OnIncomingCall);
                m_loaded = true;
            }
        }

        public void Unload()
        {
            PhoneLine.StopListening(OnIncomingCall);
            m_loaded = false;
        }

        /// <summary>
        /// Whether a call came in and has not ended.
        /// </summary>
        public bool IsCallActive()
        {
            return PhoneLine.IsCallActive;
        }

        private void OnIncomingCall()
        {
            IncomingCallAlertEvent?.Invoke();
        }
    }
}
