using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Sets ISO or returns to auto ISO on the camera, then reports through OnDone. Mergeable, so a
    /// queue may combine it with other jobs.
    /// </summary>
    public class CameraIsoTask : CameraTask
    {
        private object m_value;

        public CameraIsoTask(ICamera camera, object value)
            : base(camera)
        {
            m_value = value;
            IsMergeable = true;
        }

        public async override Task RunAsync()
        {
            var done = true;

            try
            {
                // A null value means auto ISO. The custom max exposure is reset to 0 before auto
                // ISO is applied.
                if (m_value == null)
                {
                    Camera.SetCustomMaxExposureTime(0);
                    await Camera.SetAutoIsoAsync();
                }
                else
                {
                    // Any non-null value must be a boxed uint, or the cast throws and the job
                    // reports failure.
                    await Camera.SetIsoAsync((uint)m_value);
                    // After a fixed ISO is set, the custom max exposure follows the camera's
                    // MaxExposure.
                    Camera.SetCustomMaxExposureTime(Camera.MaxExposure);
                }
            }
            catch (Exception) { done = false; }

            OnDone(done, false);
        }
    }
}
