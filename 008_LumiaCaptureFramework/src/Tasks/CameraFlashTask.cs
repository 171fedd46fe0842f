using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Switches flash on or off, or to auto when the value is null. Not mergeable, so every flash
    /// change runs in order.
    /// </summary>
    public class CameraFlashTask : CameraTask
    {
        private object m_value;

        public CameraFlashTask(ICamera camera, object value)
            : base(camera)
        {
            m_value = value;
        }

        public override async Task RunAsync()
        {
            bool success = true;
            try
            {
                if (m_value == null)
                {
                    Camera.SetAutoFlash();
                }
                else
                {
                    // A non-bool value throws on the cast and is reported as failure.
                    Camera.SetFlash((bool)m_value);
                }
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success);
        }
    }
}
