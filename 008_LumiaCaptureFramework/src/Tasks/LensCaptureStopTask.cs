using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Lenses;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Stops the lens's capture; it matters for video. Any exception is reported as failure.
    /// </summary>
    public class LensCaptureStopTask : CameraTask
    {
        private ILens m_lens;

        public LensCaptureStopTask(ILens lens)
            : base(lens.Camera)
        {
            m_lens = lens;
        }

        public override async Task RunAsync()
        {
            bool success = true;
            try
            {
                await m_lens.StopCapturingAsync();
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success, false);
        }
    }
}
