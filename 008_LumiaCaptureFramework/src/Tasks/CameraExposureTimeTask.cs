using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Sets a fixed exposure time, or returns to auto exposure when the value is null. Mergeable,
    /// so a later exposure task can take this one's place.
    /// </summary>
    public class CameraExposureTimeTask : CameraTask
    {
        private object m_value;

        public CameraExposureTimeTask(ICamera camera, object value)
            : base(camera)
        {
            m_value = value;

            IsMergeable = true;
        }

        public override async Task RunAsync()
        {
            bool success = true;
            try
            {
                if (m_value == null)
                {
                    await Camera.SetAutoExposureTimeAsync();
                }
                else
                {
                    // A boxed value that is not a uint throws here and the task reports failure.
                    await Camera.SetExposureTimeAsync((uint)m_value);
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
