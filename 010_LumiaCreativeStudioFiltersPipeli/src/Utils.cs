using System;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    public class Utils
    {
        /// <summary>
        /// Also accepts objects that are not disposable; the reference is cleared either way.
        /// </summary>
        public static void SafeDisposeAndNull<T>(ref T obj) where T : class
        {
            var disposable = obj as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            obj = null;
        }
    }
}
