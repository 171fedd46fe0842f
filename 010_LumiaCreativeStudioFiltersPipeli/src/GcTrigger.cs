using System;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Forces full collections around a using block, on entry and on exit.
    /// </summary>
    public class GcTrigger : IDisposable
    {
        public GcTrigger()
        {
            CallGc();
        }

        public void Dispose()
        {
            CallGc();
        }

        private static void CallGc()
        {
            GC.Collect(2, GCCollectionMode.Forced, true);
            // Finalizers run after the collection, so the objects they release are not yet
            // reclaimed.
            GC.WaitForPendingFinalizers();
        }
    }
}
