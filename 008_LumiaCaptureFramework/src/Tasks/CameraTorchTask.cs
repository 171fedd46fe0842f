using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Switches the torch on or off. Not mergeable, so every torch change runs in order.
    /// </summary>
    public class CameraTorchTask : CameraTask
    {
        private object m_value;

        public CameraTorchTask(ICamera camera, object value)
            : base(camera)
        {
            m_value = value;
        }

        public override async Task RunAsync()
        {
            bool success = true;
            try
            {
                // A value that is not a boxed bool throws on the cast and is reported as failure.
                Camera.SetTorch((bool)m_value);
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success);
        }
    }
}
