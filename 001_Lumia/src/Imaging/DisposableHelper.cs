/*
 * Disposes the referenced object if it implements IDisposable, then resets the caller's variable
 * to its default value.
 */
using System;

namespace Lumia.Imaging
{
    internal static class DisposableHelper
    {
        public static void DisposeAndSetToNull<T>(ref T obj)
        {
            IDisposable asDisposable = obj as IDisposable;
            if (asDisposable != null)
            {
                asDisposable.Dispose();
            }
            obj = default(T);
        }
    }
}
