using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Lenses;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Starts a capture with the lens: a photo, a burst or a video, depending on the lens. Any
    /// exception is reported as failure.
    /// </summary>
    public class LensCaptureStartTask : CameraTask
    {
        private ILens m_lens;

        public LensCaptureStartTask(ILens lens)
            : base(lens.Camera)
        {
            m_lens = lens;
        }

        public override async Task RunAsync()
        {
            bool success = true;
            try
            {
                await m_lens.StartCapturingAsync();
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success, false);
        }
    }
}
