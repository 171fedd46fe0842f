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
using Windows.Graphics.Imaging;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Camera task that inserts a delay to the task chain with specified period of time.
    /// </summary>
    public class CameraCaptureDelayTask : CameraTask
    {
        /// <summary>
        /// Creates a new instance of <see cref="CameraCaptureDelayTask"/>.
        /// </summary>
        /// <param name="camera">Camera that the task will be run for.</param>
        /// <param name="delayInMilliseconds">The amount of time how long the task will delay the chain.</param>
        public CameraCaptureDelayTask(ICamera camera, int delayInMilliseconds)
            : base(camera)
        {
            DelayInMilliseconds = delayInMilliseconds;
        }

        /// <summary>
        /// Indicates a delay with specified period of time.
        /// </summary>
        public int DelayInMilliseconds { get; set; }

        #region private implementation

        /// <summary>
        /// Waits on the caller's context and calls OnDone on neither path. A negative value other
        /// than -1 makes Task.Delay throw, and -1 waits forever.
        /// </summary>
        public async override Task RunAsync()
        {
            await Task.Delay(DelayInMilliseconds);
        }

        #endregion

    }
}
