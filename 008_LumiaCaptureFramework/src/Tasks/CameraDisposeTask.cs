using System;

using System.Runtime;
using System.Threading.Tasks;

using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;

using Lumia.CaptureFramework.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Dispose task is used to dispose the camera instance. This task does not have a inverse function.
    /// </summary>
    public class CameraDisposeTask : CameraTask
    {
        /// <summary>
        /// Creates a new instance of <see cref="CameraDisposeTask"/>.
        /// </summary>
        /// <param name="camera">Camera that the task will be run for.</param>
        public CameraDisposeTask(ICamera camera)
            : base(camera)
        {
        }

        #region private implementation

        public async override Task RunAsync()
        {
            bool succeeded = true;

            try
            {
                // stop preview first
                try
                {
                    // Preview has to stop before the camera is disposed. If stopping throws,
                    // Dispose is skipped and the task reports failure.
                    await Camera.StopPreviewAsync();
                    Camera.Dispose();
                }
                catch(Exception)
                {
                    succeeded = false;
                }

                // Reported once on both paths. After success the camera can no longer be used by
                // later tasks in the chain.
                OnDone(succeeded, false);
            }
            catch(Exception)
            {
                throw;
            }
        }

        #endregion

    }
}
