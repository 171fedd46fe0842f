using System;
using System.Threading.Tasks;

namespace Lumia.CreativeStudio.FiltersPipeline
{
    public static class DisposableHelper
    {
        public static void TryDisposeAndSetToNull<T>(ref T obj) where T : class
        {
            var disposable = obj as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            obj = null;
        }

        /// <summary>
        /// Result blocks until the task finishes, and rethrows if the task faulted.
        /// </summary>
        public static void TryDisposeAndSetToNull<T>(ref Task<T> objTask) where T : class
        {
            if (objTask == null)
                return;

            var disposable = objTask.Result as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
            objTask = null;
        }

        /// <summary>
        /// The nulling is applied to the array reference only, not to its elements.
        /// </summary>
        public static void TryDisposeAndSetToNull<T>(ref T[] objs) where T : class
        {
            if (objs == null)
                return;

            foreach (var obj in objs)
            {
                var disposable = obj as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            objs = null;
        }
    }
}
