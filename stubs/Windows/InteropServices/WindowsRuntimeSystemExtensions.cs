// Stand-in for the Windows Runtime task interop extensions (System).
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using global::Windows.Foundation;

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        /// <summary>
        /// Only tasks wrapped by these extensions convert here; any other action fails the cast,
        /// unlike Windows, which accepts any.
        /// </summary>
        public static Task AsTask(this IAsyncAction source)
        {
            return ((TaskAsyncInfo<object>)source).Task;
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            return ((TaskAsyncInfo<TResult>)source).Task;
        }

        public static Task AsTask(this IAsyncAction source, CancellationToken cancellationToken)
        {
            return ((TaskAsyncInfo<object>)source).WithCancellation(cancellationToken);
        }

        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source, CancellationToken cancellationToken)
        {
            return ((TaskAsyncInfo<TResult>)source).WithCancellation(cancellationToken);
        }

        public static TaskAwaiter GetAwaiter(this IAsyncAction source)
        {
            return source.AsTask().GetAwaiter();
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            return source.AsTask().GetAwaiter();
        }

        public static IAsyncAction AsAsyncAction(this Task source)
        {
            return new TaskAsyncInfo<object>(Wrap(source));
        }

        public static IAsyncOperation<TResult> AsAsyncOperation<TResult>(this Task<TResult> source)
        {
            return new TaskAsyncInfo<TResult>(source);
        }

        private static async Task<object> Wrap(Task source)
        {
            await source.ConfigureAwait(false);
            return null;
        }
    }
}
