using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Sets focus distance: null means auto focus distance, uint.MaxValue means infinity, any other
    /// uint is a fixed distance.
    /// </summary>
    public class CameraFocusDistanceTask : CameraTask
    {
        private object m_value;

        public CameraFocusDistanceTask(ICamera camera, object value)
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
                    await Camera.SetAutoFocusDistanceAsync();
                }
                else
                {
                    uint focusValue = (uint)m_value;
                    // uint.MaxValue is kept as the infinity marker, so it is never passed on as a
                    // real distance.
                    if (focusValue == uint.MaxValue)
                    {
                        await Camera.SetInfiniteFocusDistanceAsync();
                    }
                    else
                    {
                        await Camera.SetFocusDistanceAsync(focusValue);
                    }
                }
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success);
        }

        public override string ToString()
        {
            // Adds the requested value in braces to the base text for logging.
            return string.Format("{0} {{{1}}}", base.ToString(), m_value);
        }
    }
}
