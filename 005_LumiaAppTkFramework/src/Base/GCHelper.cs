using System;

namespace Lumia.AppTk.Base.MemUtil
{
    public static class GCHelper
    {
        /// <summary>
        /// Collects now, lets the finalizers run, and collects what they freed.
        /// </summary>
        public static void ForceCollect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
