using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Sets the scene mode. m_value must be a boxed CameraSceneMode.
    /// </summary>
    public class CameraSceneModeTask : CameraTask
    {
        private object m_value;

        public CameraSceneModeTask(ICamera camera, object value)
            : base(camera)
        {
            m_value = value;
        }

        public async override Task RunAsync()
        {
            var done = true;

            try
            {
                // The cast sits inside the try block, so a null or wrongly typed value reports
                // failure instead of throwing.
                await Camera.SetSceneModeAsync((CameraSceneMode)m_value);
            }
            catch (Exception) { done = false; }

            OnDone(done, false);
        }
    }
}
