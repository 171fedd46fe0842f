using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Locks focus at its current position; any exception is reported as failure.
    /// </summary>
    public class CameraFocusLockTask : CameraTask
    {
        public CameraFocusLockTask(ICamera camera)
            : base(camera)
        {
        }

        public override async Task RunAsync()
        {
            bool success = true;
            try
            {
                await Camera.LockFocusAsync();
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success);
        }
    }
}
