// Stand-in for the Windows Runtime asynchronous operations (Windows.Foundation), each backed by a Task.
using System.Threading;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public interface IAsyncAction
    {
        void Cancel();
    }

    public interface IAsyncOperation<TResult>
    {
    }

    internal sealed class TaskAsyncInfo<TResult> : IAsyncAction, IAsyncOperation<TResult>
    {
        private readonly CancellationTokenSource m_cancellation;

        public TaskAsyncInfo(Task<TResult> task)
        {
            Task = task;
        }

        public TaskAsyncInfo(Task<TResult> task, CancellationTokenSource cancellation)
        {
            Task = task;
            m_cancellation = cancellation;
        }

        public Task<TResult> Task { get; }

        /// <summary>
        /// Cancels an operation started with a cancellation token; others run to their end.
        /// </summary>
        public void Cancel()
        {
            m_cancellation?.Cancel();
        }

        /// <summary>
        /// A task for the operation that ends as cancelled when the token is; the operation itself
        /// is cancelled too, where it was started with a cancellation token.
        /// </summary>
        public Task<TResult> WithCancellation(CancellationToken cancellationToken)
        {
            if (m_cancellation != null)
            {
                cancellationToken.Register(m_cancellation.Cancel);
            }
            return Task.WaitAsync(cancellationToken);
        }
    }
}
