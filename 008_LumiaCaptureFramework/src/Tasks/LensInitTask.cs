using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Lenses;

namespace Lumia.CaptureFramework.Tasks
{
    /// <summary>
    /// Initialises the lens. Queue it after its camera's init task. Any exception is reported as
    /// failure.
    /// </summary>
    public class LensInitTask : CameraTask
    {
        private ILens m_lens;

        public LensInitTask(ILens lens)
            : base(lens.Camera)
        {
            m_lens = lens;
        }

        public override async Task RunAsync()
        {
            bool success = true;
            try
            {
                await m_lens.InitializeAsync();
            }
            catch (Exception)
            {
                success = false;
            }

            OnDone(success, false);
        }
    }
}
