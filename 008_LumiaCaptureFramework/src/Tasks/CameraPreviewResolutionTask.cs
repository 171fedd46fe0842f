using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Changes the preview frame size. The job reports failure when the camera call throws.
    /// </summary>
    public class CameraPreviewResolutionTask : CameraTask
    {
        private Windows.Foundation.Size m_resolution;

        public CameraPreviewResolutionTask(ICamera camera, Windows.Foundation.Size resolution)
            : base(camera)
        {
            m_resolution = resolution;
        }

        public async override Task RunAsync()
        {
            var done = true;

            try
            {
                // The double width and height are truncated to uint. For example, 640.7 by 480.2
                // becomes 640 by 480.
                await Camera.SetPreviewResolutionAsync(
                    (uint)m_resolution.Width,
                    (uint)m_resolution.Height);
            }
            catch (Exception) { done = false; }

            OnDone(done, false);
        }
    }
}
