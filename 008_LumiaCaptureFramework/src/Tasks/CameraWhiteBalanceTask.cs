using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Sets the white balance preset. m_value must be a boxed CameraWhiteBalance. Mergeable, so a
    /// later white balance task can take this one's place.
    /// </summary>
    public class CameraWhiteBalanceTask : CameraTask
    {
        private object m_value;

        public CameraWhiteBalanceTask(ICamera camera, object value)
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
                await Camera.SetWhiteBalanceAsync((CameraWhiteBalance)m_value);
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success);
        }
    }
}
