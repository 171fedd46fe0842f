// Stand-in for the Windows Runtime asynchronous operation factory (System.Runtime.InteropServices.WindowsRuntime.AsyncInfo).
using System.Threading;
using System.Threading.Tasks;
using global::Windows.Foundation;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class AsyncInfo
    {
        /// <summary>
        /// Starts the task at once; the token it is given is cancelled when a caller cancels the
        /// operation (through AsTask with a token).
        /// </summary>
        public static IAsyncOperation<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> taskProvider)
        {
            var cancellation = new CancellationTokenSource();
            return new TaskAsyncInfo<TResult>(taskProvider(cancellation.Token), cancellation);
        }
    }
}
