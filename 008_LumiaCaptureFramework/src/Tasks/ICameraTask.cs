using System;
using System.Threading.Tasks;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// A custom task to be executed in the camera runner's queue.
    /// </summary>
    public interface ICameraTask
    {
        /// <summary>
        /// Raised when the task completes.
        /// </summary>
        event EventHandler<CameraTaskEventArgs> Done;

        /// <summary>
        /// Indicates whether the task has UI operations.
        /// </summary>
        bool IsUiTask { get; }

        /// <summary>
        /// Indicates whether the task supports merging.
        /// </summary>
        bool IsMergeable { get; set; }

        /// <summary>
        /// Runs the task.
        /// </summary>
        Task RunAsync();

        /// <summary>
        /// Cancels the task execution. No effect, if the task is already completed.
        /// </summary>
        void Cancel();
    }
}
