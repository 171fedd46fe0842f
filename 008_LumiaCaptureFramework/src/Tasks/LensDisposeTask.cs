using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Lenses;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Unloads the lens, then disposes it. If unloading throws, the lens is not disposed. Any
    /// exception is reported as failure.
    /// </summary>
    public class LensDisposeTask : CameraTask
    {
        private ILens m_lens;

        public LensDisposeTask(ILens lens)
            : base(lens.Camera)
        {
            m_lens = lens;
        }

        public override async Task RunAsync()
        {
            bool success = true;
            try
            {
                await m_lens.UnloadAsync();
                m_lens.Dispose();
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success, false);
        }
    }
}
