using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Starts the camera preview. Any exception turns into a failed OnDone.
    /// </summary>
    public class CameraPreviewStartTask : CameraTask
    {
        public CameraPreviewStartTask(ICamera camera)
            : base(camera)
        {
        }

        public async override Task RunAsync()
        {
            var done = true;

            try
            {
                await Camera.StartPreviewAsync();
            }
            catch (Exception) { done = false; }

            OnDone(done, false);
        }
    }
}
