using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Lenses;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Lenses.Photo;
using Windows.Media.Capture;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Class that can be used to control Rich Capture mode setting.
    /// </summary>
    public class RichCaptureModeTask : CameraTask
    {
        private object m_value;
        private ILens m_lens;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="lens">The lens</param>
        /// <param name="value">Value to be set.</param>
        public RichCaptureModeTask(ILens lens, object value) : base(lens.Camera)
        {
            this.m_value = value;
            this.m_lens = lens;

            // Marked mergeable so that queued mode changes can be merged rather than all applied.
            this.IsMergeable = true;
        }

        /// <summary>
        /// Run the task
        /// </summary>
        public async override Task RunAsync()
        {
            // Any exception from the cast or the lens call is turned into a failed Done signal
            // instead of escaping RunAsync.
            bool succeeded = true;

            // Throws, and so reports failure, if the lens is not a DualPhotoLens or the value is
            // not a boxed bool.
            try
            {
                ((DualPhotoLens)this.m_lens).SetRichCaptureMode((bool)m_value);
            }
            catch (Exception)
            {
                succeeded = false;
            }

            this.OnDone(succeeded, false);
        }
    }
}
