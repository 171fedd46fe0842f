using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Stops the camera preview. Any exception turns into a failed OnDone.
    /// </summary>
    public class CameraPreviewStopTask : CameraTask
    {
        public CameraPreviewStopTask(ICamera camera)
            : base(camera)
        {
        }

        public async override Task RunAsync()
        {
            var done = true;

            try
            {
                await Camera.StopPreviewAsync();
            }
            catch (Exception) { done = false; }

            OnDone(done, false);
        }
    }
}
