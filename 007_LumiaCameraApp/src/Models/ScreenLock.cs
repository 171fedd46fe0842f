using System;
using System.Diagnostics.CodeAnalysis;
using Windows.Phone.System;
using Windows.System.Display;

namespace Lumia.CameraApp.Models
{
    public class ScreenLock : IScreenLock
    {
        private DisplayRequest m_request;

        public bool IsScreenLocked
        {
            get
            {
                return SystemProtection.ScreenLocked;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "UI should not fail to these errors.")]
        public void PreventScreenBlackout()
        {
            try
            {
                // Only one DisplayRequest is held, so repeated calls don't stack activations that
                // would each need their own release.
                if (null == m_request)
                {
                    m_request = new DisplayRequest();
                    m_request.RequestActive();
                }
            }
            catch (Exception)
            {
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "UI should not fail to these errors.")]
        public void AllowScreenBlackout()
        {
            try
            {
                if (null != m_request)
                {
                    m_request.RequestRelease();
                    // Clearing the field lets a later PreventScreenBlackout create a fresh
                    // request.
                    m_request = null;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
