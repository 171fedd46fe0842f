using Windows.UI.Core;

namespace Lumia.CaptureFramework.Utils
{
    /// <summary>
    /// Dispatches method calls to an UI process thread for execution.
    /// </summary>
    public interface IUiDispatcher
    {
        /// <summary>
        /// Executes the given procedure on an UI thread.
        /// </summary>
        /// <param name="action">The procedure to be invoked.</param>
        void Dispatch(DispatchedHandler action);

        /// <summary>
        /// Call this from the UI thread. Usually called from an UI handler.
        /// </summary>
        void Activate();

        /// <summary>
        /// Calls this from the UI thread. Usually called from an UI handler.
        /// </summary>
        void Deactivate();
    }
}
