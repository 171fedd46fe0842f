using System;
using System.Linq;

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
    /// Exposure compensation is used to lighten or darken a photo without changing the 
    /// area exposed from the specific light source. This task is for setting the exposure compensation value.
    /// </summary>
    public class CameraExposureCompTask : CameraTask
    {
        /// <summary>
        /// Must hold a boxed float. Other numeric types such as int or double fail the unbox, and
        /// the task then reports failure.
        /// </summary>
        private object m_value;

        /// <summary>
        /// Creates a new instance of <see cref="CameraExposureCompTask"/>.
        /// </summary>
        /// <param name="camera">Camera that the task will be run for.</param>
        /// <param name="value">Exposure compensation value for camera to use.</param>
        public CameraExposureCompTask(ICamera camera, object value) : base(camera)
        {
            m_value = value;
            // Flags this task as one the task chain may merge with others of its kind.
            IsMergeable = true;
        }

        #region private implementation

        public async override Task RunAsync()
        {
            bool succeeded = true;

            try
            {
                try
                {
                    // A failed unbox or a rejected value ends up in OnDone with succeeded set to
                    // false, not as an exception.
                    await Camera.SetExposureCompensationAsync((float)m_value);
                }
                catch(Exception)
                {
                    succeeded = false;
                }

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
