using System;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Does nothing for a null reference, so it can be called on fields that were never set.
        /// </summary>
        public static void SafeDispose(this IDisposable disposable)
        {
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
