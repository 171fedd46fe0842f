using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Initialises the camera on the given sensor, the back one by default.
    /// </summary>
    public class CameraInitTask : CameraTask
    {
        private CameraSensorLocation m_location;

        public CameraInitTask(ICamera camera, CameraSensorLocation location = CameraSensorLocation.Back)
            : base(camera)
        {
            m_location = location;

            // Marked as not a UI task, unlike the other camera tasks.
            IsUiTask = false;
        }

        public override async Task RunAsync()
        {
            bool success = true;

            try
            {
                await Camera.InitializeAsync(m_location);
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success);
        }
    }
}
