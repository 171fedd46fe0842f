using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Applies focus mode and optional value in one synchronous call; a null value is passed
    /// through unchanged.
    /// </summary>
    public class CameraFocusSettingsTask : CameraTask
    {
        private readonly CameraFocusMode m_focusMode;
        private readonly uint? m_focusValue;
        private readonly object m_mutex = new object();

        public CameraFocusSettingsTask(ICamera camera, CameraFocusMode focusMode, uint? focusValue)
            : base(camera)
        {
            m_focusMode = focusMode;
            m_focusValue = focusValue;
        }

        public override async Task RunAsync()
        {
            bool success = true;

            try
            {
                // Synchronous call; the method has no await, so it finishes before OnDone is
                // called.
                Camera.SetFocusSettings(m_focusMode, m_focusValue);
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success);
        }
    }
}
