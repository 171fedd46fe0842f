using System;
using Lumia.TracingLib.Native;
using Lumia.CaptureFramework.Cameras;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using System.Threading.Tasks;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Clears the focus region and then unlocks focus. A failure in either step reports the whole
    /// task as failed.
    /// </summary>
    public class CameraFocusUnlockTask : CameraTask
    {
        #region Constructors

        public CameraFocusUnlockTask(ICamera camera)
            : base(camera)
        {
        }

        #endregion

        #region CameraTask Members

        /// <summary>
        /// The region is cleared first; if clearing throws, unlock is skipped.
        /// </summary>
        public override async Task RunAsync()
        {
            bool success = true;
            try
            {
                // Remove ROI
                await Camera.ClearROITaskAsync();

                // Unlock
                await Camera.UnlockFocusAsync();
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success);
        }

        #endregion
    }
}
