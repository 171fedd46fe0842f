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
    /// Assist light task is used to set the assist light (also known as flash light) state.
    /// On demand, flash light is used when there is not enough lighting available to take a good picture.
    /// </summary>
    public class CameraAssistLightTask : CameraTask
    {
        private object m_value;

        /// <summary>
        /// Creates a new instance of <see cref="CameraAssistLightTask"/>.
        /// </summary>
        /// <param name="camera">Camera that the task will be run for.</param>
        /// <param name="value">Assist light state. Set to true if assist light will be enabled and false if not.</param>
        public CameraAssistLightTask(ICamera camera, object value) : base(camera)
        {
            // Kept untyped; RunAsync casts it to bool, so a value of any other type makes the task
            // report failure.
            m_value = value;
        }

        #region private implementation

        /// <summary>
        /// A failed cast or a failed camera call is reported through OnDone with succeeded set to
        /// false rather than thrown. The method contains no await, so it finishes synchronously.
        /// </summary>
        public async override Task RunAsync()
        {
            bool succeeded = true;

            try
            {
                try
                {
                    Camera.SetAssistLight((bool)m_value);
                }
                catch(Exception)
                {
                    succeeded = false;
                }

                OnDone(succeeded, false);
            }
            catch(Exception)
            {
                // Rethrows only what OnDone itself throws; camera failures have already been
                // caught above.
                throw;
            }
        }

        #endregion

    }
}
